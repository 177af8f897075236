/*
 * Runs a loading screen for the scene named in nextScene. It enables the map object with that name
 * and loads the scene in the background with activation held back. The switch happens only once a
 * four-second progress bar tween finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoader : MonoBehaviour
{
    public static string nextScene;

    AsyncOperation async;
    Coroutine loadCoroutine;

    public ProgressBar progressBar;
    public GameObject[] maps;

    IEnumerator Start()
    {
        // First throws if no entry in maps has the name in nextScene.
        maps.First(x => x.name == GameLoader.nextScene).SetActive(true);
        async = SceneManager.LoadSceneAsync(GameLoader.nextScene);
        async.allowSceneActivation = false;

        // The bar tweens from its current value to 1 over a fixed 4 seconds, whatever the real
        // load progress is.
        var tween = DOTween.To( () => progressBar.progressValue, (value) => progressBar.progressValue = value, 1f, 4f);
        yield return tween.WaitForCompletion();

        async.allowSceneActivation = true;
    }
}
