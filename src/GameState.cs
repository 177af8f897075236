/*
 * Holds the shop state of four maps and of the car set, loaded from and saved to PlayerPrefs under
 * fixed keys. Init loads the data only once and forces map 0 to Avaliable; later calls do nothing.
 */
using UnityEngine;

public class GameState
{
    protected bool inited = false;
    public ShopItemState[] mapList;
    public ShopItemState carList;

    public bool neverPaid
    {
        get
        {
            bool hasPaid = true;
            // Map 0 is skipped because Init always sets it to Avaliable; the result is true only
            // when none of maps 1 to 3, nor the car list, is Avaliable.
            for (int i = 1; i < mapList.Length; i++)
            {
                hasPaid &= !(mapList[i] == ShopItemState.Avaliable);
            }
            hasPaid &= !(carList == ShopItemState.Avaliable);
            return hasPaid;
        }
    }

    public bool firstTimeGame
    {
        get; set;
    }

    public bool outrightPurchase
    {
        get; set;
    }

    public GameState()
    {
        inited = false;
        outrightPurchase = false;
        mapList = new ShopItemState[4];
    }

    public void LoadData()
    {
        for (int i = 0; i < mapList.Length; i++)
        {
            mapList[i] = (ShopItemState)PlayerPrefs.GetInt("FensanexDodgem_Map_" + i, 0);
        }
        carList = (ShopItemState)PlayerPrefs.GetInt("FensanexDodgem_Cars", 0);
        firstTimeGame = PlayerPrefs.GetInt("FensanexDodgem_FirstTimeGame", 1) == 1;
    }

    public void SaveData()
    {
        for (int i = 0; i < mapList.Length; i++)
        {
            PlayerPrefs.SetInt("FensanexDodgem_Map_" + i, (int)mapList[i]);
        }
        PlayerPrefs.SetInt("FensanexDodgem_Cars", (int)carList);
        // Saving always records that the first game has been played.
        PlayerPrefs.SetInt("FensanexDodgem_FirstTimeGame", 0);
    }

    public void Init()
    {
        if (!inited)
        {
            LoadData();
            mapList[0] = ShopItemState.Avaliable;
            inited = true;
        }
    }
}
