using PathologicalGames;
using System.Collections;
using UnityEngine;

/// <summary>
/// This is a simple class showing how to components in a Pool can Despawn them selves.
/// 销毁对象
/// </summary>
public class SelfDestruct : MonoBehaviour
{
    
    public float lifespan = 3.0f;
    protected string poolName = string.Empty;

    /// <summary>
    /// The timer restarts on every enable, including each pool spawn, and despawns the object after
    /// lifespan seconds (3 by default).
    /// </summary>
    protected void OnEnable()
    {
        StartCoroutine(TimedDespawn());
    }

    protected void OnSpawned(SpawnPool spawnPool)
    {
        // This records the owning pool's name for the timed despawn. It stays empty unless the
        // object came from a pool.
        poolName = spawnPool.poolName;
    }

    private IEnumerator TimedDespawn()
    {
        yield return new WaitForSeconds(lifespan);
        PathologicalGames.InstanceManager.Despawn(poolName, transform);
    }

    // optional callback when despawned
    public void OnDespawned()
    {
    }

    public void DespawnImmediately()
    {
        StopCoroutine(TimedDespawn());
        PathologicalGames.InstanceManager.Despawn(poolName, transform);
    }
}
