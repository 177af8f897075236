/*
 * Launches pooled projectiles at the play area every 5 to 10 seconds after preWarmDelay, and
 * pauses while the game is finished. Each round casts a ray from the origin toward a random point.
 * A warning shows for 2 seconds just inside the level bound the ray hits. The projectile then
 * spawns 10 units past that bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class ProjectileEmitter : MonoBehaviour
{
    public string projectileName;
    public float preWarmDelay = 4f;

    void Start ()
    {
        StartCoroutine ("MissileEmiting");
    }

    IEnumerator MissileEmiting ()
    {
        yield return new WaitForSeconds (preWarmDelay);
        while (true)
        {
            if (GameFlowManager.instance.finished)
            {
                yield return new WaitForSeconds (preWarmDelay);
                continue;
            }

            // The random point only sets a direction. For example, (9.6, 0) casts right; a hit at
            // (9, 0) puts the warning at (7.5, 0) and the projectile at (19, 0).
            Vector2 pos = new Vector2 (UnityEngine.Random.Range (-9.6f, 9.6f), UnityEngine.Random.Range (-5.4f, 5.4f));
            RaycastHit2D hit = Physics2D.Raycast (Vector2.zero, pos,
                50f, 1 << LayerMask.NameToLayer("LevelBounds"));

            // With no LevelBounds collider within 50 units, nothing spawns and the loop just waits
            // for the next round.
            if (hit.collider != null)
            {
                var warning = PoolManager.Pools["M"].Spawn("Warning", hit.point - pos.normalized * 1.5f, Quaternion.identity);
                yield return new WaitForSeconds (2f);
                PoolManager.Pools["M"].Despawn (warning);

                var missile = PoolManager.Pools["M"].Spawn (projectileName, hit.point + pos.normalized * 10,
                                                            Quaternion.identity);
                // Aims the projectile at a random point within 2 units of the origin.
                missile.LookAt2D (UnityEngine.Random.insideUnitCircle * 2, Vector2.right);
            }

            yield return new WaitForSeconds (UnityEngine.Random.Range (5f, 10f));
        }
    }
}
