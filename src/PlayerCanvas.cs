/*
 * Spawns a players-info item from the "UIElements" pool, parents it under the singleton canvas and
 * resets its scale to one after reparenting.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class PlayerCanvas : Singleton<PlayerCanvas>
{
	public Dictionary<int, GameObject> itemCaches = new Dictionary<int, GameObject>();

	public PlayersInfoItem GeneratePlayerInfoItem()
	{
		Transform obj = PoolManager.Pools["UIElements"].Spawn("PlayersInfoItem");
		obj.transform.SetParent(Singleton<PlayerCanvas>.instance.transform);
		obj.transform.localScale = Vector3.one;
		return obj.GetComponent<PlayersInfoItem>();
	}
}
