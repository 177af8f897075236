/*
 * A pooled projectile that moves along its right axis at a speed drawn from 5 to 10 on each
 * enable. It kills any car it touches with the cause "Crash" and goes back to pool "M".
 */
using System;
using UnityEngine;
using PathologicalGames;

public class Missile : MonoBehaviour
{
    // EXPOSED MEMBERS

    public float speed = 5;

    // FIELDS
    bool isBorn = true;

    // INITIALIZATOIN

    void OnEnable ()
    {
        isBorn = true;
        speed = UnityEngine.Random.Range(5f, 10f);
    }

    // UPDATE

    void Update ()
    {
        transform.position += (speed * Time.deltaTime) * transform.right;
    }

    // EVENTS

    void OnTriggerEnter2D (Collider2D other)
    {
        if (other.CompareTag("Car"))
        {
            other.GetComponent<Car>().Die("Crash");
            PoolManager.Pools["M"].Despawn (transform);
        }
    }

    void OnTriggerExit2D (Collider2D other)
    {
        if (other.name == "ProjectileEmitter" || other.name == "Map")
        {
            // The first exit from an object named ProjectileEmitter or Map after enabling only
            // clears isBorn. The second despawns the missile after 0.5 seconds.
            if (isBorn)
            {
                isBorn = false;
            }
            else
            {
                PoolManager.Pools["M"].Despawn(transform, 0.5f);
            }
        }
    }
}
