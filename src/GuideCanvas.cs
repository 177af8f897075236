/*
 * Plays the guide once on start: the left, right and zoom hints each fade in over two seconds and
 * out over one, the rule image fades in over five, then onGuideFinished fires.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using UnityEngine.UI;
using UnityEngine.Events;

public class GuideCanvas : MonoBehaviour 
{
    [HideInInspector]
    public UnityEvent onGuideFinished;

    public Image guideLeft;
    public Image guideRight;
    public Image guideZoom;
    public Image guideGameRule;

    private void Start()
    {
        // Stores a flag that the guide has been shown as soon as it starts.
        PlayerPrefs.SetString("Guide", "True");

        var sequence = DOTween.Sequence();
        sequence.Append(guideLeft.DOFade(1f, 2f))
                .Append(guideLeft.DOFade(0f, 1f))
                .Append(guideRight.DOFade(1f, 2f))
                .Append(guideRight.DOFade(0f, 1f))
                .Append(guideZoom.DOFade(1f, 2f))
                .Append(guideZoom.DOFade(0f, 1f))
                .Append(guideGameRule.DOFade(1f, 5f))
                .Append(guideGameRule.DOFade(0f, 1f))
                .OnComplete(() => 
                {
                    onGuideFinished.Invoke();
                });
    }
}
