/*
 * Shows one player's avatar, name and running score, and follows that player's ScoreCounter once a
 * controller is assigned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayersInfoItem : MonoBehaviour
{
    public int playerIndex;
    public Image avatar;
    public Text username;
    public Text score;
    public Image colorMark;

    private PlayerController m_playerController;
    private ScoreCounter m_scoreCounter;

    public PlayerController playerController
    {
        get
        {
            return m_playerController;
        }

        set
        {
            // The assigned controller must be non-null and carry a ScoreCounter. The listener is
            // removed before being added, and the text is filled at once.
            m_playerController = value;
            m_scoreCounter = m_playerController.GetComponent<ScoreCounter>();
            m_scoreCounter.OnScore.RemoveListener(OnScore);
            m_scoreCounter.OnScore.AddListener(OnScore);
            score.text = m_scoreCounter.score.ToString(string.Empty);
        }
    }

    public void OnScore(int s)
    {
        // The text always shows the counter's total rather than the points passed in.
        score.text = m_scoreCounter.score.ToString(string.Empty);
        if (s == 500)
        {
        }
        else if (s == 1000)
        {
            // Scales to 1.3 over 1 s, and two yoyo loops bring it back over 2 s in all. The text
            // is then snapped to exactly unit scale.
            score.rectTransform.DOScale(Vector3.one * 1.3f, 1).SetLoops(2, LoopType.Yoyo).OnComplete(() => { score.rectTransform.localScale = Vector3.one; });
        }
    }
}
