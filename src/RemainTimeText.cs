/*
 * Displays the remaining time as a whole number. The first time it drops to 10 or below, the text
 * flashes between two colours for 10 s and a ticking sound ending in a whistle plays.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RemainTimeText : MonoBehaviour
{
    public Color normalColor;
    public Color countdownColor;
    Text text;

    bool inCountDown = false;

    void Awake()
    {
        text = GetComponent<Text>();
        // Overwrites any colour set in the inspector with the Text's own colour, which OnEnable
        // later restores.
        normalColor = text.color;
    }

    private void OnEnable()
    {
        text.color = normalColor;
        // Re-arms the ten-second warning each time the object is enabled.
        inCountDown = false;
    }

    public void SetTime(float time)
    {
        // The f0 format rounds, so 9.6 is shown as "10".
        text.text = string.Format("{0:f0}", time);
        // inCountDown latches, so the warning starts once per enable rather than on every call.
        if (time <= 10 && !inCountDown)
        {
            inCountDown = true;
            Sequence s = DOTween.Sequence();
            // Twenty half-second tweens alternate countdownColor and normalColor, starting every
            // 0.5 s from 0 to 9.5 s, so the text ends on normalColor at 10 s.
            s.Append(text.DOColor(countdownColor, 0.5f))
                .Insert(0.5f, text.DOColor(normalColor, 0.5f))
                .Insert(1, text.DOColor(countdownColor, 0.5f))
                .Insert(1.5f, text.DOColor(normalColor, 0.5f))
                .Insert(2, text.DOColor(countdownColor, 0.5f))
                .Insert(2.5f, text.DOColor(normalColor, 0.5f))
                .Insert(3, text.DOColor(countdownColor, 0.5f))
                .Insert(3.5f, text.DOColor(normalColor, 0.5f))
                .Insert(4, text.DOColor(countdownColor, 0.5f))
                .Insert(4.5f, text.DOColor(normalColor, 0.5f))
                .Insert(5, text.DOColor(countdownColor, 0.5f))
                .Insert(5.5f, text.DOColor(normalColor, 0.5f))
                .Insert(6, text.DOColor(countdownColor, 0.5f))
                .Insert(6.5f, text.DOColor(normalColor, 0.5f))
                .Insert(7, text.DOColor(countdownColor, 0.5f))
                .Insert(7.5f, text.DOColor(normalColor, 0.5f))
                .Insert(8, text.DOColor(countdownColor, 0.5f))
                .Insert(8.5f, text.DOColor(normalColor, 0.5f))
                .Insert(9, text.DOColor(countdownColor, 0.5f))
                .Insert(9.5f, text.DOColor(normalColor, 0.5f));

            StartCoroutine(PlayWarningSound());
        }
    }

    public IEnumerator PlayWarningSound()
    {
        // Nine ticks play at 0 to 8 s, one per second; the loop's last wait plus the extra 0.5 s
        // puts the whistle at 9.5 s.
        for (int i = 0; i < 9; i++)
        {
            SoundEffector.Play(Resources.Load<AudioClip>("Audios/SoundEffects/Du"));

            yield return new WaitForSeconds(1);
        }
        yield return new WaitForSeconds(0.5f);
        SoundEffector.Play(Resources.Load<AudioClip>("Audios/SoundEffects/Whistle"));
    }
}
