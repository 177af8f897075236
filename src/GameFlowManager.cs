/*
 * Runs a timed match. Start picks appearances, spawns carCount pooled cars at numbered spawn
 * points and tunes them per map. StartGame then spawns the first target and calls Ready, which
 * binds players to cars and starts the ready countdown that leads to StartGameCore. StartGameCore
 * runs the MainCountDown timer, and when it ends it blocks every car and fills the report canvas
 * with a ranking. Car slot i is driven by player index i + 1, so RegisteredCar and UnRegisteredCar
 * both reach carGOs[index - 1]. RestartGame must call ResetGame before StartGame so that cars,
 * canvases and the old timer are cleared first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using PathologicalGames;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fensanex.ThirdSDKOrientedMiddleware;
using DG.Tweening;

public class GameFlowManager: SingletonEx<GameFlowManager>
{
    /// <summary>
    /// Static, so a value set before this scene loads carries into it.
    /// </summary>
    public static CarAppearances appearance1P = CarAppearances.Red;

    /// <summary>
    /// Left at the enum's default value when there is no second player; Start and Ready both test
    /// for that value.
    /// </summary>
    public static CarAppearances appearance2P;

    /// <summary>
    /// Start rebuilds this list so the chosen colours come first, and the first carCount entries
    /// name the spawned cars.
    /// </summary>
    public IList<CarAppearances> appearances = new List<CarAppearances>()
    {
        CarAppearances.Red,
        CarAppearances.Orange,
        CarAppearances.Yellow,
        CarAppearances.Green,
        CarAppearances.Lightblue,
        CarAppearances.Blue,
        CarAppearances.Purple,
        CarAppearances.Black,
        CarAppearances.RedAdvanced,
        CarAppearances.OrangeAdvanced,
        CarAppearances.YellowAdvanced,
        CarAppearances.GreenAdvanced,
        CarAppearances.LightblueAdvanced,
        CarAppearances.BlueAdvanced,
        CarAppearances.PurpleAdvanced,
        CarAppearances.BlackAdvanced        
    };

    /// <summary>
    /// appearances[i] is read for each car, so this must not exceed the length of the rebuilt list.
    /// </summary>
    public int carCount = 8;

    /// <summary>
    /// Match length in seconds, used both for the displayed time and for the MainCountDown timer.
    /// </summary>
    public float gameTime = 20f;

    public string map;

    public AstarPath aStar;


    public ReadyCanvas readyCanvas;

    public GuideCanvas guideCanvas;

    public ReportCanvas reportCanvas;

    public RemainTimeText remainTimeText;
    
    /// <summary>
    /// Set when the countdown ends and cleared by StartGame; it gates confirm-to-restart in Update
    /// and chooses finish or fail analytics in Back.
    /// </summary>
    public bool finished = false;

    private Player playerInput;

    [SerializeField]
    private GameObject m_target;

    public GameObject target
    {
        get
        {
            return m_target;
        }

        set
        {
            m_target = value;
            // Pushes the new target to every spawned car's AI controller, so one assignment
            // retargets all cars at once.
            carGOs.ForEach(x => x.GetComponent<AIController>().target = m_target);
        }
    }

    /// <summary>
    /// Invoke moment whenever one round end and ready to next round.
    /// </summary>
    [SerializeField]
    private UnityEvent m_OnGameReset = new UnityEvent();

    /// <summary>
    /// Listeners run inside ResetGame, after the cars are moved back and before the ready and
    /// report canvases reset.
    /// </summary>
    public UnityEvent onGameReset
    {
        get
        {
            return m_OnGameReset;
        }

        set
        {
            m_OnGameReset = value;
        }
    }

    /// <summary>
    /// Spawned cars in spawn order; the car at index i belongs to spawn point i.
    /// </summary>
    private List<GameObject> carGOs = new List<GameObject>();

    /// <summary>
    /// The first Back press sets this; a second press while it is still true leaves the match.
    /// </summary>
    private bool readyToExit;

    public GameObject readyToExitPanel;

    private void Start()
    {
        readyToExitPanel.gameObject.SetActive(readyToExit);

        // Reports the map choice and the level start to analytics under a per-map label; any other
        // map name sends nothing.
        if (map == "Park")
        {
            TSOM.Instance.Analyze("onEvent", new AnalyzeParams<string, string>("使用地图", "危机停车场"));
            TSOM.Instance.Analyze("startLevel", new AnalyzeParams<string>("危机停车场"));
        }
        else if(map == "Island")
        {
            TSOM.Instance.Analyze("onEvent", new AnalyzeParams<string, string>("使用地图", "孤岛悬崖"));
            TSOM.Instance.Analyze("startLevel", new AnalyzeParams<string>("孤岛悬崖"));
        }
        else if (map == "Iceland")
        {
            TSOM.Instance.Analyze("onEvent", new AnalyzeParams<string, string>("使用地图", "极寒冰岛"));
            TSOM.Instance.Analyze("startLevel", new AnalyzeParams<string>("极寒冰岛"));
        }
        else if (map == "SciFi")
        {
            TSOM.Instance.Analyze("onEvent", new AnalyzeParams<string, string>("使用地图", "军事基地"));
            TSOM.Instance.Analyze("startLevel", new AnalyzeParams<string>("军事基地"));
        }

        // The Rewired player with id 1 supplies the confirm and back buttons read in Update.
        playerInput = ReInput.players.GetPlayer(1);
        remainTimeText.SetTime(gameTime);

        // Removes both chosen colours, then puts player one's colour at slot 0 and player two's at
        // slot 1, so car 0 and car 1 carry the players' colours; with no second player, slot 1 is
        // simply the next remaining colour.
        appearances = appearances.Where(x => x != appearance1P && x != appearance2P).ToList();
        appearances.Insert(0, appearance1P);
        if(appearance2P != default(CarAppearances))
        {
            appearances.Insert(1, appearance2P);
        }
        for(int i = 0; i < carCount; i++)
        {
            // Spawn point i is also the respawn point, captured by the onDied handler below.
            var oneSpawnPoint = SpawnPoints.GetSpawnPoint(i);
            var oneApperance = appearances[i].ToString();
            // Pool prefab names are Car_ followed by the colour name, for example Car_Red.
            var carName = "Car_" + oneApperance;
            var car = PoolManager.Pools["GameObjects"].Spawn(carName, oneSpawnPoint.transform.position, Quaternion.identity).gameObject;
            car.transform.LookAt2D(Vector2.zero, Vector2.up);
            var carC = car.GetComponent<Car>();
            // Only unnamed cars get a bot name such as Red Bot; RegisteredCar later overwrites it
            // with a player's username.
            if(string.IsNullOrEmpty(carC.carID))
            {
                carC.carID = oneApperance + " Bot";
            }

            // Per-map balancing: Island multiplies impact force by 1.2, and Iceland multiplies
            // turn and normal speed by 1.2 (a normal speed of 10 becomes 12); Park and SciFi keep
            // the prefab values.
            if(map == "Park")
            {
            }
            else if(map == "Island")
            {
                // 平衡难度
                carC.impactForce *= 1.2f;
            }
            else if(map == "Iceland")
            {
                // 平衡难度
                carC.turnSpeed *= 1.2f;
                carC.normalSpeed *= 1.2f;
            }
            else if (map == "SciFi")
            {
            }

            // Each death respawns the car at its own original spawn position.
            carC.onDied.AddListener(() =>
            {
                carC.Respawn(oneSpawnPoint.transform.position);
            });

            // Score and target-carrying components are added at runtime; the end-of-match report
            // reads ScoreCounter from every car.
            car.AddComponent<ScoreCounter>();
            car.AddComponent<TargetCarrier>();
            carGOs.Add(car);
        }
        // Runs only after every car is in carGOs, since the target setter and Ready both reach
        // into that list.
        StartGame();
    }

    private void Update()
    {
        // Without a Rewired player there is no input to read.
        if(playerInput == null)
        {
            return;
        }

        // Confirm restarts the match only after it has finished.
        if(finished && playerInput.GetButtonUp("Confrim"))
        {
            RestartGame();
        }

        // Back must be pressed twice within two seconds to leave: the first press shows the panel
        // and schedules ResetReadyToExit, which hides it again.
        if(playerInput.GetButtonUp("Back"))
        {
            if(readyToExit)
            {
                Back();
            }
            else
            {
                readyToExit = true;
                readyToExitPanel.gameObject.SetActive(readyToExit);
                Invoke("ResetReadyToExit", 2f);
            }
        }
    }
    public void StartGame()
    {
        finished = false;
        remainTimeText.gameObject.SetActive(true);
        // Listeners are cleared first so repeated starts do not stack handlers; each spawn then
        // makes the new target the target of every car.
        SingletonEx<TargetSpawner>.instance.onSpawn.RemoveAllListeners();
        SingletonEx<TargetSpawner>.instance.onSpawn.AddListener(() =>
        {
            target = SingletonEx<TargetSpawner>.instance.currentTarget.gameObject;
        });
        // The first target always appears at the first child of the spawner's point root.
        SingletonEx<TargetSpawner>.instance.Spawn(SingletonEx<TargetSpawner>.instance.spawnPointsRoot.GetChild(0).position);
        // When the external controller instance exists, remote views are switched to the game
        // screen, passing -1 as the index; the match also runs without it.
        if(FensanexController.instance != null)
        {
            FensanexController.instance.UpdateRTVPlayer(-1, new Params<string>("Game"));
        }
        Ready();
    }

    public void ResetGame()
    {
        // Puts each car back on its spawn point facing the origin and lets any of its components
        // that have an OnGameReset method reset themselves.
        for(int i = 0; i < carCount; i++)
        {
            carGOs[i].transform.position = SpawnPoints.GetSpawnPoint(i).transform.position;
            carGOs[i].transform.LookAt2D(Vector2.zero, Vector2.up);
            carGOs[i].SendMessage("OnGameReset", SendMessageOptions.DontRequireReceiver);
        }
        // Match music restarts with the Island track, whatever the current map.
        BGM.Play(Resources.Load<AudioClip>("Audios/BGM/BGM_Island"));
        remainTimeText.SetTime(gameTime);
        m_OnGameReset.Invoke();
        readyCanvas.OnGameReset();
        reportCanvas.OnGameReset();
        SingletonEx<TargetSpawner>.instance.OnGameReset();
        // The token check guards Cancel, so a reset works whether or not the MainCountDown timer
        // is still registered.
        if(Singleton<ActionTimerManager>.instance.tokens.ContainsKey("MainCountDown"))
        {
            ActionTimerManager.Cancel("MainCountDown");
        }
    }

    public void RestartGame()
    {
        // Reset must run first so that StartGame registers players on cars that are already back
        // at their spawn points.
        ResetGame();
        StartGame();
    }

    public void RegisteredCar(FensanexController.AuthProfile authProfile)
    {
        // Player indices start at 1: index 1 takes carGOs[0], which has player one's colour.
        var index = authProfile.index;
        var whichCar = carGOs[index - 1];

        var playerController = whichCar.GetComponent<PlayerController>();
        playerController.playerIndex = index;
        playerController.enabled = true;
        playerController.ResetHasBeenControlled();

        var carC = whichCar.GetComponent<Car>();
        carC.carID = authProfile.username;

        // A controller whose mark was despawned when its player left gets a new one; a mark it still
        // holds (hidden while the car was dead) is reused.
        if(playerController.playerIndexMark == null)
        {
            var imageMark = PoolManager.Pools["UIElements"].Spawn("PlayerIndexMark").gameObject;
            imageMark.GetComponent<GameObjectTracker>().target = whichCar;
            imageMark.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(string.Format("Arts/Marks/Player/{0}P", index));
            playerController.playerIndexMark = imageMark;
        }

        // Any earlier info item for this index is despawned if still visible and dropped from the
        // cache, so the Add below never meets a duplicate key when a player rejoins.
        if(PlayerCanvas.instance.itemCaches.ContainsKey(index))
        {
            if(PlayerCanvas.instance.itemCaches[index].activeSelf == true)
            {
                PoolManager.Pools["UIElements"].Despawn(PlayerCanvas.instance.itemCaches[index].transform);
            }
            PlayerCanvas.instance.itemCaches.Remove(index);
        }

        var playerInfoItem = PlayerCanvas.instance.GeneratePlayerInfoItem();
        PlayerCanvas.instance.itemCaches.Add(index, playerInfoItem.gameObject);
        playerInfoItem.playerIndex = index;
        playerInfoItem.playerController = playerController;
        playerInfoItem.username.text = authProfile.username;

        // The avatar is downloaded in a coroutine; an empty URL leaves the item's existing image.
        if(!string.IsNullOrEmpty(authProfile.avatarUrl))
        {
            StartCoroutine(SetHttpImage(playerInfoItem.avatar, authProfile.avatarUrl));
        }

        // Player 1 joining after the match has ended is sent to the result screen; every other
        // case goes to the game screen.
        if(SingletonEx<GameFlowManager>.instance.finished && index == 1)
        {
            FensanexController.instance.UpdateRTVPlayer(index, new Params<string>("Result"));
        }
        else
        {
            if(FensanexController.instance != null)
            {
                FensanexController.instance.UpdateRTVPlayer(index, new Params<string>("Game"));
            }
        }
    }

    public void UnRegisteredCar(int i)
    {
        // The car stays in play without a driver; only its input is switched off, and its cached
        // info item is despawned and dropped.
        var playerController = carGOs[i - 1].GetComponent<PlayerController>();
        playerController.playerIndex = -1;
        playerController.enabled = false;

        if(PlayerCanvas.instance.itemCaches.ContainsKey(i))
        {
            if(PlayerCanvas.instance.itemCaches[i].activeSelf == true)
            {
                PoolManager.Pools["UIElements"].Despawn(PlayerCanvas.instance.itemCaches[i].transform);
            }
            PlayerCanvas.instance.itemCaches.Remove(i);
        }
    }

    private void StartGameCore()
    {
        // Cars can move only between here and the end of the timer, which sets isBlocking back to
        // true.
        carGOs.ForEach(x => x.GetComponent<Car>().isBlocking = false);
        // Creates the MainCountDown timer of gameTime seconds: the second callback receives the
        // remaining time for the display, and the first runs when time is up.
        ActionTimerManager.Create((s) =>
        {
            finished = true;
            carGOs.ForEach(x => x.GetComponent<Car>().isBlocking = true);
            remainTimeText.gameObject.SetActive(false);
            // Also cancels the timer named FlagHasBeenCarried, if one is running.
            ActionTimerManager.Cancel("FlagHasBeenCarried");
            // The report appears 1.2 seconds after time runs out.
            Invoke(() => 
            {
                BGM.Play(Resources.Load<AudioClip>("Audios/BGM/BGM_Score"));
                var redFont = Resources.Load<Font>("Font/BMFonts/numbers_red");
                var whiteFont = Resources.Load<Font>("Font/BMFonts/numbers_white");

                reportCanvas.gameObject.SetActive(true);
                reportCanvas.GetComponent<CanvasGroup>().alpha = 0f;
                reportCanvas.GetComponent<CanvasGroup>().DOFade(1f, 1f);
                reportCanvas.Clear();
                // Ranks cars by score, highest first; sortedCarGOs[0] must exist, so carCount must
                // be at least one.
                var sortedCarGOs = carGOs.OrderByDescending(x => x.GetComponent<ScoreCounter>().score).ToList();
                var firstScore = sortedCarGOs[0].GetComponent<ScoreCounter>().score;
                for(int i = 0; i < sortedCarGOs.Count(); i++)
                {
                    var oneReportItem = reportCanvas.GenerateReportItem();
                    oneReportItem.rankValue.text = (i + 1).ToString();

                    var oneCarC = sortedCarGOs[i].gameObject.GetComponent<Car>();
                    oneReportItem.nickname.text = oneCarC.carID;

                    // Positions 1 to 3 in the list get gold, silver and bronze trophies.
                    if(i == 0)
                    {
                        oneReportItem.trophy.gameObject.SetActive(true);
                        oneReportItem.trophy.sprite = reportCanvas.trophyGolden;
                    }
                    else if(i == 1)
                    {
                        oneReportItem.trophy.gameObject.SetActive(true);
                        oneReportItem.trophy.sprite = reportCanvas.trophySilver;
                    }
                    else if(i == 2)
                    {
                        oneReportItem.trophy.gameObject.SetActive(true);
                        oneReportItem.trophy.sprite = reportCanvas.trophyBronze;
                    }

                    var oneScoreCounter = sortedCarGOs[i].GetComponent<ScoreCounter>();
                    // A tie with the top score overrides the position: such a car shows rank 1,
                    // red figures and a gold trophy. With scores 5, 5, 3 the first two both read
                    // rank 1 with gold, and the third reads rank 3 with bronze.
                    if(oneScoreCounter.score == firstScore)
                    {
                        oneReportItem.rankValue.text = "1";
                        oneReportItem.kill.font = redFont;
                        oneReportItem.rankValue.font = redFont;
                        oneReportItem.score.font = redFont;
                        oneReportItem.snatch.font = redFont;
                        oneReportItem.trophy.gameObject.SetActive(true);
                        oneReportItem.trophy.sprite = reportCanvas.trophyGolden;
                    }
                    else
                    {
                        oneReportItem.kill.font = whiteFont;
                        oneReportItem.rankValue.font = whiteFont;
                        oneReportItem.score.font = whiteFont;
                        oneReportItem.snatch.font = whiteFont;
                    }
                    oneReportItem.score.text = oneScoreCounter.score.ToString();
                    oneReportItem.snatch.text = oneScoreCounter.snatchFlagCount.ToString();


                    oneReportItem.kill.text = oneScoreCounter.killCount.ToString();
                    // The rank image copies the car's current sprite.
                    oneReportItem.rankImage.sprite = oneCarC.attachedSpriteRenderer.sprite;
                }

                if(FensanexController.instance != null)
                {
                    // Remote player 1 gets the result screen, and every other player gets the
                    // message screen.
                    foreach(var playerInfo in FensanexController.playerProfiles)
                    {
                        if(playerInfo.index == 1)
                        {
                            FensanexController.instance.UpdateRTVPlayer(1, new Params<string>("Result"));
                        }
                        else
                        {
                            FensanexController.instance.UpdateRTVPlayer(playerInfo.index, new Params<string>("Message"));
                        }
                    }
                }
            }, 1.2f);
        }, (remainTime) =>
        {
            remainTimeText.SetTime(remainTime);
        }, gameTime, "MainCountDown");
    }

    public void Back()
    {
        // A finished match is reported as a level finish and an unfinished one as a failure, under
        // the same per-map labels as Start, before the Menu scene loads.
        if(finished)
        {
            if(map == "Park")
            {
                TSOM.Instance.Analyze("finishLevel", new AnalyzeParams<string>("危机停车场"));
            }
            else if(map == "Island")
            {
                TSOM.Instance.Analyze("finishLevel", new AnalyzeParams<string>("孤岛悬崖"));
            }
            else if(map == "Iceland")
            {
                TSOM.Instance.Analyze("finishLevel", new AnalyzeParams<string>("极寒冰岛"));
            }
            else if(map == "SciFi")
            {
                TSOM.Instance.Analyze("finishLevel", new AnalyzeParams<string>("军事基地"));
            }
        }
        else
        {
            if(map == "Park")
            {
                TSOM.Instance.Analyze("failLevel", new AnalyzeParams<string>("危机停车场"));
            }
            else if(map == "Island")
            {
                TSOM.Instance.Analyze("failLevel", new AnalyzeParams<string>("孤岛悬崖"));
            }
            else if(map == "Iceland")
            {
                TSOM.Instance.Analyze("failLevel", new AnalyzeParams<string>("极寒冰岛"));
            }
            else if(map == "SciFi")
            {
                TSOM.Instance.Analyze("failLevel", new AnalyzeParams<string>("军事基地"));
            }
        }

        SceneManager.LoadScene("Menu");        
    }

    IEnumerator SetHttpImage(Image image, string url)
    {
        using WWW www = new WWW (url);
        yield return www;
        Texture2D texture = www.texture;
        image.sprite = Sprite.Create(texture, new Rect(0 , 0 , texture.width , texture.height) , new Vector2(0.5f , 0.5f));
    }

    private void Ready()
    {
        // With the external controller, the current player list is cleared and then refilled: each
        // known profile is registered and its index added. The rejoin and leave handlers are
        // replaced rather than added, so a restart leaves exactly one of each.
        if(FensanexController.instance != null)
        {
            FensanexController.instance.isOpening = false;
            FensanexController.currentGamePlayerIndexs.Clear();
            FensanexController.playerProfiles.ForEach(playerInfo =>
            {
                RegisteredCar(playerInfo);
                FensanexController.currentGamePlayerIndexs.Add(playerInfo.index);
            });
            FensanexController.instance.onPlayerRejoin.RemoveAllListeners();
            FensanexController.instance.onPlayerRejoin.AddListener((playerInfo) =>
            {
                RegisteredCar(playerInfo);
            });
            FensanexController.instance.onPlayerLeave.RemoveAllListeners();
            FensanexController.instance.onPlayerLeave.AddListener((index) =>
            {
                UnRegisteredCar(index);
            });
        }
        else
        {
            // Without that controller, local play registers Player One on car 0 and, if a second
            // colour was chosen, Player Two on car 1.
            var playerInfo = new FensanexController.AuthProfile();

            playerInfo.username = "Player One";
            playerInfo.index = 1;
            RegisteredCar(playerInfo);

            if(appearance2P != default(CarAppearances))
            {
                playerInfo = new FensanexController.AuthProfile();
                playerInfo.username = "Player Two";
                playerInfo.index = 2;
                RegisteredCar(playerInfo);
            }
        }

        // The match clock and car movement start only when the ready countdown finishes.
        readyCanvas.StartCountdown(() =>
        {
            StartGameCore();
        });
    }

    /// <summary>
    /// Update schedules this two seconds after the first Back press; it cancels the pending exit
    /// and hides the panel.
    /// </summary>
    private void ResetReadyToExit()
    {
        readyToExit = false;
        readyToExitPanel.gameObject.SetActive(readyToExit);
    }
}
