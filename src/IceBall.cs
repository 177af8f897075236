/*
 * A pooled projectile that flies along its right axis at a random speed. When it touches a car, it
 * returns to pool "M", spawns an "IceBall_Hit" effect at its position and calls SlowDown(5f) on
 * the car.
 */
using System;
using UnityEngine;
using PathologicalGames;

public class IceBall : MonoBehaviour
{
    // EXPOSED MEMBERS

    public float speed = 5;

    // FIELDS
    bool isBorn = true;

    // INITIALIZATOIN

    void OnEnable ()
    {
        isBorn = true;
        // Speed is re-rolled between 5 and 10 on every enable, so the field's default of 5 never
        // lasts past spawning.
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
            PoolManager.Pools["M"].Despawn (transform);
            PoolManager.Pools["M"].Spawn("IceBall_Hit", transform.position, Quaternion.identity);
            other.GetComponent<Car>().SlowDown(5f);
        }
    }

    void OnTriggerExit2D (Collider2D other)
    {
        if (other.name == "ProjectileEmitter" || other.name == "Map")
        {
            // The first exit from an object named ProjectileEmitter or Map after enabling only
            // clears isBorn. The next one despawns the ball after 0.5 seconds.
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
