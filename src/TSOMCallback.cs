using Fensanex.ThirdSDKOrientedMiddleware;
using UnityEngine;

/// <summary>
/// The game's handler for the SDK's pay results: a paid product is unlocked and saved.
/// </summary>
public static class TSOMCallback
{
    public static void InitCallback()
    {
        TSOM.Instance.payResultCallback = OnPayResult;
    }

    /// <summary>
    /// Map indexes follow the menu's map order, Park being 0. An unpaid result changes nothing.
    /// </summary>
    private static void OnPayResult(PayParams payParams, bool paid)
    {
        if (!paid)
        {
            return;
        }

        GameState gameState = GameApp.GetInstance().GetGameState();
        if (payParams.productId == "DODGEM_MAP_ISLAND")
        {
            gameState.mapList[1] = ShopItemState.Avaliable;
        }
        else if (payParams.productId == "DODGEM_MAP_ICELAND")
        {
            gameState.mapList[2] = ShopItemState.Avaliable;
        }
        else if (payParams.productId == "DODGEM_MAP_SCIFI")
        {
            gameState.mapList[3] = ShopItemState.Avaliable;
        }
        else if (payParams.productId == "DODGEM_CARS")
        {
            gameState.carList = ShopItemState.Avaliable;
        }
        else if (payParams.productId == "DODGEM_ALL")
        {
            for (int i = 0; i < gameState.mapList.Length; i++)
            {
                gameState.mapList[i] = ShopItemState.Avaliable;
            }
            gameState.carList = ShopItemState.Avaliable;
        }
        gameState.SaveData();

        // The car chooser shows its lock only while it is open.
        ChooseCarPanel chooseCarPanel = Object.FindObjectOfType<ChooseCarPanel>();
        if (chooseCarPanel != null)
        {
            chooseCarPanel.RefreshState();
        }
    }
}
