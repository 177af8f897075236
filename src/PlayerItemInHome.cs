/*
 * Holds the UI references for one player's avatar, name and flag entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemInHome : MonoBehaviour
{
    public int playerIndex;
    public Image avatar;
    public Text username;
    public Image flag;
}
