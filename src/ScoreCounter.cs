/*
 * Counts flag snatches and kills for one player, derives a score from them and raises OnScore with
 * the points of each increase.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScoreCounter : MonoBehaviour
{
    [SerializeField]
    private int m_snatchFlagCount = 0;
    [SerializeField]
    private int m_killCount = 0;

    private ScoreEvent m_onScore = new ScoreEvent();


    [System.Serializable]
    public class ScoreEvent : UnityEvent<int>
    {
    }

    public ScoreEvent OnScore
    {
        get
        {
            return m_onScore;
        }

        set
        {
            m_onScore = value;
        }
    }

    public int score
    {
        get
        {
            // A flag is worth 1000 and a kill 500, so 2 flags and 3 kills give 2000 + 1500 = 3500.
            return snatchFlagCount * 1000 + killCount * 500;
        }
    }

    public int snatchFlagCount
    {
        get
        {
            return m_snatchFlagCount;
        }

        set
        {
            // Only an increase raises the event, and it raises it once with 1000 whatever the size
            // of the step, so 0 to 3 fires once. Lower or equal values are stored silently.
            if (value > m_snatchFlagCount)
            {
                m_snatchFlagCount = value;
                m_onScore.Invoke(1000);
            }
            else
            {
                m_snatchFlagCount = value;
            }
        }
    }

    public int killCount
    {
        get
        {
            return m_killCount;
        }

        set
        {
            if(value > m_killCount)
            {
                m_killCount = value;
                m_onScore.Invoke(500);
            }
            else
            {
                m_killCount = value;
            }
        }
    }

    void Start()
    {
        // Setting zero from zero is not an increase, so Start raises no event.
        snatchFlagCount = 0;
        killCount = 0;
    }

    private void OnKillOther()
    {
        killCount++;
    }

    private void OnGameReset()
    {
        snatchFlagCount = 0;
        killCount = 0;
        // The counters are zeroed silently, so this explicit 0 tells listeners to refresh;
        // PlayerController spawns no popup for it.
        m_onScore.Invoke(0);
    }
}
