using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// MonoBehaviour with delegate-based Invoke overloads; Unity's Invoke(string, float) stays usable.
/// Both run on coroutines, so the returned Coroutine can be stopped with StopCoroutine.
/// </summary>
public class MonoBehaviourEx : MonoBehaviour
{
    /// <summary>
    /// Runs action once after delay seconds.
    /// </summary>
    public Coroutine Invoke(Action action, float delay)
    {
        return StartCoroutine(InvokeAfterDelay(action, delay));
    }

    /// <summary>
    /// Runs action once, on the first frame at which condition holds (at once if it already does).
    /// </summary>
    public Coroutine Invoke(Action action, Func<bool> condition)
    {
        return StartCoroutine(InvokeWhen(action, condition));
    }

    private IEnumerator InvokeAfterDelay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    private IEnumerator InvokeWhen(Action action, Func<bool> condition)
    {
        while (!condition())
        {
            yield return null;
        }
        action();
    }
}
