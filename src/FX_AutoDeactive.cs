using UnityEngine;
using System.Collections;

public class FX_AutoDeactive : MonoBehaviour
{
    public bool deactiveByPool;
    public string poolName;

    // A pooled effect is enabled again on every spawn, so the wait starts on each.
    void OnEnable()
    {
        StartCoroutine(Deactive());
    }

    IEnumerator Deactive()
    {
        // Waits one particle duration, then either returns to the named pool or simply
        // deactivates.
        yield return new WaitForSeconds(GetComponent<ParticleSystem>().duration);
        if (deactiveByPool)
        {
            PathologicalGames.PoolManager.Pools[poolName].Despawn(transform);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
