using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Puts the flag ("Target" from the "GameObjects" pool) on the arena; one flag at a time.
/// </summary>
public class TargetSpawner : SingletonEx<TargetSpawner>
{
    /// <summary>
    /// Its children are the flag's spawn points.
    /// </summary>
    public Transform spawnPointsRoot;

    private Transform m_currentTarget;

    private UnityEvent m_onSpawn = new UnityEvent();

    public Transform currentTarget
    {
        get
        {
            return m_currentTarget;
        }
    }

    public UnityEvent onSpawn
    {
        get
        {
            return m_onSpawn;
        }
    }

    /// <summary>
    /// A flag already out goes back to the pool before the new one appears.
    /// </summary>
    public void Spawn(Vector3 position)
    {
        DespawnTarget();
        m_currentTarget = PoolManager.Pools["GameObjects"].Spawn("Target", position, Quaternion.identity);
        m_onSpawn.Invoke();
    }

    public void OnGameReset()
    {
        DespawnTarget();
    }

    private void DespawnTarget()
    {
        if (m_currentTarget != null)
        {
            PoolManager.Pools["GameObjects"].Despawn(m_currentTarget);
            m_currentTarget = null;
        }
    }
}
