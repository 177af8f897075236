/*
 * Plays the countdown sound and steps an image through a sprite list, one per second, then calls
 * the caller's finish action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ReadyCanvas : MonoBehaviour
{
    public Image countdownImage;
    public List<Sprite> sprites;

    private Coroutine onFinishCoroutine;

    public void StartCountdown(UnityAction onFinish)
    {
        GetComponent<AudioSource>().Play();
        onFinishCoroutine = StartCoroutine(StartCountdownCore(onFinish));
    }

    /// <summary>
    /// Stops the audio and the coroutine, so onFinish is never called for the interrupted
    /// countdown.
    /// </summary>
    public void OnGameReset()
    {
        if (onFinishCoroutine != null)
        {
            GetComponent<AudioSource>().Stop();
            StopCoroutine(onFinishCoroutine);
        }
    }

    private IEnumerator StartCountdownCore(UnityAction onFinish)
    {
        countdownImage.enabled = true;
        // Each sprite shows for one second, so three sprites take 3 s. With an empty list the
        // image is hidden again and onFinish runs at once.
        for (int i = 0; i < sprites.Count; i++)
        {
            countdownImage.sprite = sprites[i];
            yield return new WaitForSeconds(1);
        }
        countdownImage.enabled = false;

        onFinish();
    }
}
