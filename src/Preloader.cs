/*
 * Runs once at startup to set windowed mode, keep the screen awake and initialise the game state
 * and middleware callbacks. It copies a purchase flag from metadata, then loads the Menu scene
 * after one frame.
 */
using Fensanex.ThirdSDKOrientedMiddleware;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour
{
    private void Awake()
    {
        Screen.fullScreen = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameApp.GetInstance().Init();
        TSOMCallback.InitCallback();
        string wasOutrightPurchase = TSOM.Instance.GetMetaData("OutrightPurchase");
        // Only text that bool.TryParse accepts overwrites the flag; a missing or unparseable value
        // leaves the game state as it was.
        if (bool.TryParse(wasOutrightPurchase, out var b))
        {
            GameApp.GetInstance().GetGameState().outrightPurchase = b;
        }
    }

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        SceneManager.LoadScene("Menu");
    }
}
