using UnityEngine;

/// <summary>
/// Sits on the scene's spawn-point object; its children, in order, are the cars' spawn points.
/// </summary>
public class SpawnPoints : MonoBehaviour
{
    /// <summary>
    /// i is the car number; there must be at least as many children as cars.
    /// </summary>
    public static Transform GetSpawnPoint(int i)
    {
        return FindObjectOfType<SpawnPoints>().transform.GetChild(i);
    }
}
