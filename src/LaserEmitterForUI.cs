/*
 * Toggles a laser in an endless loop, on for 2 seconds, without warning, pathfinding or finished
 * checks. It then moves the laser and pre-effect to a random local x and waits 0.5 to 2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserEmitterForUI : MonoBehaviour
{
    public GameObject laser;
    public ParticleSystem preFX;
    public Vector2 basePosition;

    void OnEnable()
    {
        // Starting by name lets OnDisable stop the same coroutine by name, so each enable restarts
        // the cycle from the laser turning on.
        StartCoroutine("LaserEmiting");
    }

    void OnDisable()
    {
        StopCoroutine("LaserEmiting");
    }

    IEnumerator LaserEmiting()
    {
        while (true)
        {
            laser.gameObject.SetActive(true);
            yield return new WaitForSeconds (2f);
            laser.gameObject.SetActive(false);

            var locX = UnityEngine.Random.Range(-10f, 10f);
            preFX.transform.SetLocalPosX(locX);
            laser.transform.SetLocalPosX(locX);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
        }
    }
}
