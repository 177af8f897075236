/*
 * While enabled, launches pooled projectiles every 1 to 2 seconds with no warning and no finished
 * check. Each ray is cast from basePosition toward a random direction. The projectile spawns one
 * unit past the LevelBounds hit and is aimed near basePosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class ProjectileEmitterForUI : MonoBehaviour
{
    public Vector2 basePosition;
    public string projectileName;

    void OnEnable()
    {
        // The coroutine is started and stopped by name, so disabling ends the loop and enabling
        // starts a fresh one.
        StartCoroutine ("MissileEmiting");
    }

    void OnDisable()
    {
        StopCoroutine("MissileEmiting");
    }

    IEnumerator MissileEmiting ()
    {
        while (true)
        {
            Vector2 pos = new Vector2 (UnityEngine.Random.Range (-9.6f, 9.6f), UnityEngine.Random.Range (-5.4f, 5.4f));
            // pos acts only as a direction. For example, pos (0, 5.4) casts straight up from
            // basePosition, and a hit at (0, 5) spawns at (0, 6).
            RaycastHit2D hit = Physics2D.Raycast (basePosition, pos,
                50f, 1 << LayerMask.NameToLayer("LevelBounds"));

            if (hit.collider != null)
            {
                var missile = PoolManager.Pools["M"].Spawn (projectileName, hit.point + pos.normalized,
                                                            Quaternion.identity);
                // Targets a random point within 2 units of basePosition.
                missile.LookAt2D (basePosition + UnityEngine.Random.insideUnitCircle * 2, Vector2.right);
            }

            yield return new WaitForSeconds (UnityEngine.Random.Range (1f, 2f));
        }
    }
}
