/*
 * Runs the car selection screen, where two players move markers over a 16-slot grid of car items.
 * Each frame, Update eases the first player's performance bars toward targets taken from the
 * chosen car prefab, then reads both players' input. Moves wrap around the grid, stepping 1 across
 * and 8 up or down, and a marker never lands on the slot held by the other player. The second
 * player has no slot until they press the confirm action, and the chosen indices are kept in
 * static fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

public class ChooseCarPanel : MonoBehaviour
{
    public RectTransform CarMark1P;
    public RectTransform CarMark2P;

    /// <summary>
    /// Static so the choices stay readable after this panel is gone; -1 means the second player has
    /// not joined. Start resets both values.
    /// </summary>
    public static int index1P = 0;
    public static int index2P = -1;

    public CarPerformance carPerformance1P;
    public CarItem[] carItems;

    /// <summary>
    /// Seconds before a marker can move again; starting at 0.4 also ignores input during the first
    /// 0.4 seconds.
    /// </summary>
    private float inputGap1P = 0.4f;
    private float inputGap2P = 0.4f;

    private Player player1PInput, player2PInput;

    // Use this for initialization
    void Start()
    {
        index1P = 0;
        index2P = -1;

        RefreshState();

        player1PInput = ReInput.players.GetPlayer(1);
        player2PInput = ReInput.players.GetPlayer(2);

        EventSystem.current.SetSelectedGameObject(carItems[index1P].uiObject.gameObject);

        RefreshCarPerformance();
    }

    // Update is called once per frame
    void Update()
    {
        //速度条滑动
        carPerformance1P.accelerationBar.progressValue = Mathf.MoveTowards(carPerformance1P.accelerationBar.progressValue, Mathf.Ceil(carPerformance1P.targetSpeedValue * 8) / 10, 1f * Time.deltaTime);
        // Each bar moves at most 1 per second toward its target rounded up to tenths: normalSpeed
        // 25 gives target 0.625, so the speed bar heads to 0.7 and the acceleration bar, using 8
        // instead of 10, to 0.5.
        carPerformance1P.speedBar.progressValue = Mathf.MoveTowards(carPerformance1P.speedBar.progressValue, Mathf.Ceil(carPerformance1P.targetSpeedValue * 10) / 10, 1f * Time.deltaTime);
        carPerformance1P.steerBar.progressValue = Mathf.MoveTowards(carPerformance1P.steerBar.progressValue, Mathf.Ceil(carPerformance1P.targetSteerValue * 10) / 10, 1f * Time.deltaTime);
        carPerformance1P.impactBar.progressValue = Mathf.MoveTowards(carPerformance1P.impactBar.progressValue, Mathf.Ceil(carPerformance1P.targetImpactValue * 10) / 10, 1f * Time.deltaTime);

        //输入处理
        ProcessInput1P(Time.deltaTime);
        ProcessInput2P(Time.deltaTime);
    }

    private void RefreshCarPerformance()
    {
        var wantedCar = carItems[index1P].Prefab.GetComponent<Car>();

        //刷新分数目标值
        carPerformance1P.targetSpeedValue = wantedCar.normalSpeed / 40;
        // Maps turnSpeed so that 120 gives 0 and 300 gives 1; the default 180 gives 0.33, shown as
        // 0.4.
        carPerformance1P.targetSteerValue = (wantedCar.turnSpeed - 120) / 180f;
        // impactForce is scaled against 25, so the default 15 gives 0.6.
        carPerformance1P.targetImpactValue = wantedCar.impactForce / 25;
    }

    //处理游戏内输入
    private void ProcessInput1P(float deltaTime)
    {
        // The cooldown runs down every frame, even while no direction is held.
        inputGap1P -= deltaTime;

        if (inputGap1P > 0)
        {
            return;
        }

        float horizontal = player1PInput.GetAxisRaw("UIHorizontal");
        float vertical = player1PInput.GetAxisRaw("UIVertical");

        if (horizontal != 0 || vertical != 0)
        {
            inputGap1P = 0.4f;

            int wantedIndex = index1P;

            if (horizontal > 0)
            {
                wantedIndex += 1;
            }

            if (horizontal < 0)
            {
                wantedIndex -= 1;
            }

            if (vertical > 0)
            {
                wantedIndex -= 8;
            }

            if (vertical < 0)
            {
                wantedIndex += 8;
            }

            // Wraps across the whole grid, not within a row: 7 right goes to 8, 0 left goes to 15,
            // and 3 up goes to -5, which becomes 11.
            wantedIndex = (wantedIndex + 16) % 16;

            // If the move would land on the other player's slot, the same step is applied again to
            // jump over it. With the first player at 0 and the second at 1, pressing right gives
            // 2.
            if (wantedIndex == index2P)
            {
                if (horizontal > 0)
                {
                    wantedIndex += 1;
                }
                
                if (horizontal < 0)
                {
                    wantedIndex -= 1;
                }
                
                if (vertical > 0)
                {
                    wantedIndex -= 8;
                }

                if (vertical < 0)
                {
                    wantedIndex += 8;
                }
            }

            index1P = (wantedIndex + 16) % 16;
            
            // Called before the marker moves, so the bars start heading to the new car's values on
            // the next frame.
            RefreshCarPerformance();

            CarMark1P.anchoredPosition = carItems[index1P].uiObject.anchoredPosition;
            CarMark1P.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = carItems[index1P].highlight_1p;

            EventSystem.current.SetSelectedGameObject(carItems[index1P].uiObject.gameObject);
        }
    }

    private void ProcessInput2P(float deltaTime)
    {
        if (index2P == -1 && player2PInput.GetButtonDown("Confrim"))
        {
            // The joining player starts on slot 1, or on slot 2 if the first player is already on
            // 1.
            index2P = index1P == 1 ? 2 : 1;

            CarMark2P.gameObject.SetActive(true);
            CarMark2P.anchoredPosition = carItems[index2P].uiObject.anchoredPosition;
            CarMark2P.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = carItems[index2P].highlight_2p;
        }

        inputGap2P -= deltaTime;

        // The marker moves only once the second player has joined.
        if (inputGap2P > 0 || index2P == -1)
        {
            return;
        }

        float horizontal = player2PInput.GetAxisRaw("UIHorizontal");
        float vertical = player2PInput.GetAxisRaw("UIVertical");

        if (horizontal != 0 || vertical != 0)
        {
            inputGap2P = 0.4f;

            int wantedIndex = index2P;

            if (horizontal > 0)
            {
                wantedIndex += 1;
            }

            if (horizontal < 0)
            {
                wantedIndex -= 1;
            }

            if (vertical > 0)
            {
                wantedIndex -= 8;
            }

            if (vertical < 0)
            {
                wantedIndex += 8;
            }

            wantedIndex = (wantedIndex + 16) % 16;

            if (wantedIndex == index1P)
            {
                if (horizontal > 0)
                {
                    wantedIndex += 1;
                }

                if (horizontal < 0)
                {
                    wantedIndex -= 1;
                }

                if (vertical > 0)
                {
                    wantedIndex -= 8;
                }

                if (vertical < 0)
                {
                    wantedIndex += 8;
                }
            }

            index2P = (wantedIndex + 16) % 16;

            CarMark2P.anchoredPosition = carItems[index2P].uiObject.anchoredPosition;
            CarMark2P.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = carItems[index2P].highlight_2p;
        }
    }

    public void RefreshState()
    {
        GameState gameState = GameApp.GetInstance().GetGameState();

        // The "Locked" child is shown whenever the car list state is anything but Avaliable.
        transform.Find("Locked").gameObject.SetActive(gameState.carList != ShopItemState.Avaliable);
    }
}
