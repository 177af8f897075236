// Stand-in for PoolManager (PathologicalGames): a small working replacement, written from its
// callers in src/. The host creates the pools and gives each prefab name a factory.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> m_pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get { return m_pools[poolName]; }
        }

        // Replaces any earlier pool of that name.
        public SpawnPool Create(string poolName)
        {
            GameObject go = new GameObject(poolName);
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            m_pools[poolName] = pool;
            return pool;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;

        private readonly Dictionary<string, Func<GameObject>> m_factories = new Dictionary<string, Func<GameObject>>();
        private readonly Dictionary<string, List<Transform>> m_instances = new Dictionary<string, List<Transform>>();
        private readonly HashSet<Transform> m_spawned = new HashSet<Transform>();

        public void AddPrefab(string prefabName, Func<GameObject> factory)
        {
            m_factories[prefabName] = factory;
            m_instances[prefabName] = new List<Transform>();
        }

        // A new instance keeps where its factory put it; a reused one stays where it was.
        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, false, Vector3.zero, Quaternion.identity);
        }

        public Transform Spawn(string prefabName, Vector3 position, Quaternion rotation)
        {
            return Spawn(prefabName, true, position, rotation);
        }

        // A spawned instance goes back whether or not it is shown; any other is left alone.
        public void Despawn(Transform instance)
        {
            if (!m_spawned.Remove(instance))
            {
                return;
            }
            instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        private IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }

        private Transform Spawn(string prefabName, bool place, Vector3 position, Quaternion rotation)
        {
            List<Transform> instances = m_instances[prefabName];
            Transform instance = instances.Find(t => !m_spawned.Contains(t));
            if (instance != null)
            {
                if (place)
                {
                    instance.position = position;
                    instance.rotation = rotation;
                }
                instance.gameObject.SetActive(true);
            }
            else
            {
                // Built inside Engine.Build so the instance's Awake/OnEnable see its place.
                Engine.Build(() =>
                {
                    instance = m_factories[prefabName]().transform;
                    instance.SetParent(transform);
                    if (place)
                    {
                        instance.position = position;
                        instance.rotation = rotation;
                    }
                });
                instances.Add(instance);
            }
            m_spawned.Add(instance);
            instance.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }
    }

    public static class InstanceManager
    {
        // An empty pool name means the object did not come from a pool.
        public static void Despawn(string poolName, Transform instance)
        {
            if (string.IsNullOrEmpty(poolName))
            {
                UnityEngine.Object.Destroy(instance.gameObject);
            }
            else
            {
                PoolManager.Pools[poolName].Despawn(instance);
            }
        }
    }
}
