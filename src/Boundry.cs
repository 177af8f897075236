/*
 * Kills any car entering this trigger, passing dieType to Car.Die.
 */
using UnityEngine;

public class Boundry : MonoBehaviour {
    public string dieType;
    void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Car")) {
            other.GetComponent<Car>().Die(dieType);
        }
    }
}
