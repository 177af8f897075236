using UnityEngine;

/// <summary>
/// The menu's map chooser panel, slid in and out by MenuScene.
/// </summary>
public class ChooseMapPanel : MonoBehaviour
{
}
