using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows progressValue (0 to 1) as the fill of the Image on its own GameObject.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    private float m_progressValue;

    public float progressValue
    {
        get
        {
            return m_progressValue;
        }

        set
        {
            m_progressValue = value;
            GetComponent<Image>().fillAmount = m_progressValue;
        }
    }

    private void Awake()
    {
        // The image starts at the bar's own value, whatever fill it was given.
        GetComponent<Image>().fillAmount = m_progressValue;
    }
}
