using UnityEngine;

/// <summary>
/// One slot of the car chooser's grid.
/// </summary>
[System.Serializable]
public class CarItem
{
    public GameObject Prefab;
    public RectTransform uiObject;
    public Sprite highlight_1p;
    public Sprite highlight_2p;
}
