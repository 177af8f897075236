using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The results board (GameFlowManager fades its CanvasGroup in): its rows are "ReportItem"s from
/// the "UIElements" pool, under its own transform.
/// </summary>
public class ReportCanvas : MonoBehaviour
{
    public Sprite trophyGolden;
    public Sprite trophySilver;
    public Sprite trophyBronze;

    private List<Transform> items = new List<Transform>();

    /// <summary>
    /// Scale is reset to one after reparenting.
    /// </summary>
    public ReportItem GenerateReportItem()
    {
        Transform item = PoolManager.Pools["UIElements"].Spawn("ReportItem");
        item.SetParent(transform);
        item.localScale = Vector3.one;
        items.Add(item);
        return item.GetComponent<ReportItem>();
    }

    /// <summary>
    /// Despawns only the rows this board made.
    /// </summary>
    public void Clear()
    {
        foreach (var item in items)
        {
            PoolManager.Pools["UIElements"].Despawn(item);
        }
        items.Clear();
    }

    public void OnGameReset()
    {
        Clear();
        gameObject.SetActive(false);
    }
}
