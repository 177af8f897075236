using UnityEngine;

/// <summary>
/// Gives T a static instance: the live T in the scenes, or a new one on its own GameObject when
/// none exists.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T instance
    {
        get
        {
            // A destroyed instance compares equal to null, so one whose scene has been unloaded is
            // looked up afresh.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
                if (m_instance == null)
                {
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return m_instance;
        }
    }
}
