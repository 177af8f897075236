/*
 * Fires a laser in an endless cycle that starts after preWarmDelay. The warning range and
 * pre-effect show for 2 seconds, then the laser is on for 2 seconds. Both are then hidden, and all
 * three objects move to one random local x between -10 and 10 before a 0.5 to 2 second pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class LaserEmitter : MonoBehaviour
{
    public GameObject laser;
    public ParticleSystem preFX;
    public GameObject warningRange;
    public AstarPath aStar;
    public float preWarmDelay = 4f;

    void Start ()
    {
        StartCoroutine ("LaserEmiting");
    }

    IEnumerator LaserEmiting ()
    {
        yield return new WaitForSeconds (preWarmDelay);
        while (true)
        {
            // While GameFlowManager reports finished, the loop idles in preWarmDelay steps and
            // fires nothing.
            if (GameFlowManager.instance.finished)
            {
                yield return new WaitForSeconds (preWarmDelay);
                continue;
            }

            warningRange.gameObject.SetActive(true);
            // The A* graphs are rescanned once while the warning range is active and again after
            // it is hidden.
            aStar.Scan();
            preFX.Play();

            yield return new WaitForSeconds(2f);

            laser.gameObject.SetActive(true);
            yield return new WaitForSeconds (2f);
            laser.gameObject.SetActive(false);
            warningRange.gameObject.SetActive(false);
            aStar.Scan();

            var locX = UnityEngine.Random.Range(-10f, 10f);
            // One locX value is shared by all three objects, so the next warning, effect and laser
            // line up.
            preFX.transform.SetLocalPosX(locX);
            laser.transform.SetLocalPosX(locX);
            warningRange.transform.SetLocalPosX(locX);

            yield return new WaitForSeconds (UnityEngine.Random.Range (0.5f, 2f));
        }
    }
}
