using System.Linq;
using Fensanex.ThirdSDKOrientedMiddleware;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes as the editor would hold them: each builder makes a scene's objects and wires their fields.
/// </summary>
public static class Scenes
{
    static readonly string[] s_maps = { "Park", "Island", "Iceland", "SciFi" };

    public static void Register(bool remote)
    {
        Engine.RegisterScene("Preloader", () => BootScene(remote));
        Engine.RegisterScene("Menu", HomeScene);
        Engine.RegisterScene("GameLoader", LoaderScene);
        Engine.RegisterScene("Park", () => RoundScene("Park", "Missile", null, false));
        Engine.RegisterScene("Island", () => RoundScene("Island", null, "Fall", false));
        Engine.RegisterScene("Iceland", () => RoundScene("Iceland", "IceBall", "IceCrash", false));
        Engine.RegisterScene("Sci-Fi", () => RoundScene("SciFi", "Missile", null, true));
    }

    static void BootScene(bool remote)
    {
        Make.Add<Preloader>("Preloader");
        Keep(Make.Add<AudioSource>("BGM").gameObject.AddComponent<BGM>());
        Keep(Make.Add<AudioSource>("SoundEffector").gameObject.AddComponent<SoundEffector>());
        Keep(Make.Add<RemoteController>("RemoteController"));
        if (remote)
        {
            Keep(Make.Add<FensanexController>("FensanexController"));
        }
    }

    static void Keep(Component component)
    {
        Object.DontDestroyOnLoad(component.gameObject);
    }

    static void HomeScene()
    {
        // Made first so that its Start hides the car chooser before anything else starts.
        var menu = Make.Add<MenuScene>("MenuScene");
        var canvas = Make.Ui("Canvas");
        Make.Add<EventSystem>("EventSystem");

        menu.chooseMapTitle = Make.Picture("ChooseMapTitle", canvas, "UI/ChooseMapTitle", 0, 200).rectTransform;
        menu.chooseCarTitle = Make.Picture("ChooseCarTitle", canvas, "UI/ChooseCarTitle", 0, 200).rectTransform;
        menu.buyPageTitle = Make.Picture("BuyPageTitle", canvas, "UI/BuyPageTitle", 0, 200).rectTransform;
        menu.pressToStartImage = Make.Picture("PressToStart", canvas, "UI/PressToStart", 0, -300);
        menu.readyToExitImage = Make.Picture("ReadyToExit", canvas, "UI/ReadyToExit", 0, -300);
        menu.carFlags = Enumerable.Range(1, 8).Select(i => Make.Art($"UI/Flags/Flag{i}")).ToList();

        var mapPanel = Make.Ui("ChooseMapPanel", canvas, 1920, 0);
        menu.chooseMapPanel = mapPanel.gameObject.AddComponent<ChooseMapPanel>();
        for (int i = 0; i < s_maps.Length; i++)
        {
            Control(s_maps[i], mapPanel, "UI/Maps/" + s_maps[i], -600 + 400 * i, 0, menu);
        }

        menu.chooseCarPanel = CarPanel(canvas, menu);
        menu.buyPage = BuyPanel(canvas, menu);

        for (int i = 1; i <= 8; i++)
        {
            var slot = Make.Ui("PlayerItemInHome" + i, menu.transform, -875 + 250 * i, -450);
            var item = slot.gameObject.AddComponent<PlayerItemInHome>();
            item.playerIndex = i;
            item.avatar = Make.Picture("avatar", slot, "UI/DefaultAvatar", 0, 40);
            item.username = Make.Label("username", slot, 0, -40);
            item.flag = Make.Picture("flag", slot, "UI/Flags/Flag" + i, 0, 0);
            slot.gameObject.SetActive(false);
        }

        var message = Make.Ui("MessagePanel", canvas).gameObject.AddComponent<MessagePanel>();
        message.messageTop = Make.Picture("messageTop", message.transform, "UI/MessageTop", 0, 480).rectTransform;
        message.messageBottom = Make.Picture("messageBottom", message.transform, "UI/MessageBottom", 0, -480).rectTransform;

        Preview("Preview", "Missile", true);
        Prefabs.ProjectilePool();
    }

    static ChooseCarPanel CarPanel(Transform canvas, MenuScene menu)
    {
        var rect = Make.Ui("ChooseCarPanel", canvas, 1920, 0);
        var panel = rect.gameObject.AddComponent<ChooseCarPanel>();
        Make.Picture("Locked", rect, "UI/Locked", 0, -100);
        panel.CarMark1P = Mark("CarMark1P", rect);
        panel.CarMark2P = Mark("CarMark2P", rect);
        panel.CarMark2P.gameObject.SetActive(false);
        panel.carPerformance1P = new CarPerformance
        {
            accelerationBar = Make.Bar("AccelerationBar", rect, 500, -300),
            speedBar = Make.Bar("SpeedBar", rect, 500, -350),
            steerBar = Make.Bar("SteerBar", rect, 500, -400),
            impactBar = Make.Bar("ImpactBar", rect, 500, -450)
        };
        panel.carItems = new CarItem[16];
        for (int i = 0; i < 16; i++)
        {
            var appearance = (CarAppearances)(i + 1);
            var prefab = Prefabs.CarPrefab(appearance);
            prefab.SetActive(false);
            panel.carItems[i] = new CarItem
            {
                Prefab = prefab,
                uiObject = Control(appearance.ToString(), rect, "Cars/Car" + appearance, -700 + 200 * (i % 8), 100 - 200 * (i / 8), menu).GetComponent<RectTransform>(),
                highlight_1p = Make.Art("UI/Highlight1P"),
                highlight_2p = Make.Art("UI/Highlight2P")
            };
        }
        panel.CarMark1P.anchoredPosition = panel.carItems[0].uiObject.anchoredPosition;
        return panel;
    }

    static RectTransform Mark(string name, Transform parent)
    {
        var mark = Make.Ui(name, parent);
        Make.Picture("Image", mark, "UI/" + name);
        return mark;
    }

    static BuyPage BuyPanel(Transform canvas, MenuScene menu)
    {
        var rect = Make.Ui("BuyPage", canvas, 1920, 0);
        var page = rect.gameObject.AddComponent<BuyPage>();
        page.highlight = Make.Picture("Highlight", rect, "UI/BuyHighlight", -400, 0);
        page.buyAll = Control("All", rect, "UI/BuyAll", -400, 0, menu, page).gameObject;
        page.buyMap = Control("Map", rect, "UI/Unlock_map_6RMB", 0, 0, menu, page).gameObject;
        foreach (var map in s_maps.Skip(1))
        {
            Make.Picture(map, page.buyMap.transform, "UI/Maps/" + map);
        }
        page.buyCar = Control("Cars", rect, "UI/BuyCars", 400, 0, menu, page).gameObject;
        page.unlock_map_6RMB = Make.Art("UI/Unlock_map_6RMB");
        page.unlock_map_12RMB = Make.Art("UI/Unlock_map_12RMB");
        rect.gameObject.SetActive(false);
        return page;
    }

    /// <summary>
    /// A control whose submit goes to the menu (and, on the buy page, whose select moves its highlight).
    /// </summary>
    static Selectable Control(string name, Transform parent, string art, float x, float y, MenuScene menu, BuyPage page = null)
    {
        var control = Make.Picture(name, parent, art, x, y).gameObject.AddComponent<Selectable>();
        control.onSubmit.AddListener(() => menu.OnSubmit(control));
        if (page != null)
        {
            control.onSelect.AddListener(() => page.OnItemSelect(control));
        }
        return control;
    }

    static void LoaderScene()
    {
        var loader = Make.Add<GameLoader>("GameLoader");
        loader.progressBar = Make.Bar("ProgressBar", Make.Ui("Canvas"), 0, -400);
        loader.maps = new[]
        {
            Preview("Park", "Missile", false),
            Preview("Island", "Missile", false),
            Preview("Iceland", "IceBall", false),
            Preview("Sci-Fi", null, true)
        };
        foreach (var map in loader.maps)
        {
            map.SetActive(false);
        }
        Prefabs.ProjectilePool();
    }

    /// <summary>
    /// A map's preview: walls, and an emitter of that projectile and/or a laser, firing at nothing.
    /// </summary>
    static GameObject Preview(string name, string projectile, bool laser)
    {
        var root = Make.Arena(name, null);
        if (projectile != null)
        {
            Make.EmitterArea(root).AddComponent<ProjectileEmitterForUI>().projectileName = projectile;
        }
        if (laser)
        {
            var emitter = Make.Add<LaserEmitterForUI>("LaserEmitter", root);
            emitter.laser = Make.Laser(emitter.transform);
            emitter.preFX = Make.Add<ParticleSystem>("PreFX", emitter.transform, 0, 6);
        }
        return root.gameObject;
    }

    static void RoundScene(string map, string projectile, string edgeDeath, bool laser)
    {
        Prefabs.RoundPools();
        var aStar = Make.Add<AstarPath>("AstarPath");
        aStar.center = Vector3.zero;
        aStar.width = 40;
        aStar.depth = 24;
        aStar.nodeSize = 0.5f;
        aStar.obstacleLayers = LayerMask.GetMask("Obstacles");

        var arena = Make.Arena("Arena", edgeDeath);
        if (projectile != null)
        {
            Make.EmitterArea(arena).AddComponent<ProjectileEmitter>().projectileName = projectile;
        }
        if (laser)
        {
            var emitter = Make.Add<LaserEmitter>("LaserEmitter", arena);
            emitter.laser = Make.Laser(emitter.transform);
            emitter.warningRange = Make.Box("WarningRange", emitter.transform, 0, 0, 2, 8, true, Make.Obstacles).gameObject;
            emitter.warningRange.AddComponent<SpriteRenderer>().sprite = Make.Art("Effects/LaserWarning");
            emitter.warningRange.SetActive(false);
            emitter.preFX = Make.Add<ParticleSystem>("PreFX", emitter.transform, 0, 6);
            emitter.aStar = aStar;
        }

        var spawns = Make.Add<SpawnPoints>("SpawnPoints").transform;
        for (int i = 0; i < 8; i++)
        {
            float angle = i * Mathf.PI / 4;
            Make.Object("SpawnPoint" + i, spawns, 6 * Mathf.Cos(angle), 4 * Mathf.Sin(angle));
        }
        var flags = Make.Add<TargetSpawner>("TargetSpawner");
        flags.spawnPointsRoot = Make.Object("FlagPoints", flags.transform).transform;
        float[,] points = { { 0, 0.5f }, { -5, 2.5f }, { 5, 2.5f }, { 0, -3.5f } };
        for (int i = 0; i < 4; i++)
        {
            Make.Object("FlagPoint" + i, flags.spawnPointsRoot, points[i, 0], points[i, 1]);
        }

        var canvas = Make.Ui("Canvas");
        Make.Ui("PlayerCanvas", canvas, -800, 400).gameObject.AddComponent<PlayerCanvas>();

        var ready = Make.Ui("ReadyCanvas", canvas);
        ready.gameObject.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audios/SoundEffects/Countdown");
        var countdown = ready.gameObject.AddComponent<ReadyCanvas>();
        countdown.countdownImage = Make.Picture("Countdown", ready, "UI/Countdown/3");
        countdown.countdownImage.enabled = false;
        countdown.sprites = new[] { 3, 2, 1 }.Select(n => Make.Art("UI/Countdown/" + n)).ToList();

        var guide = Make.Ui("GuideCanvas", canvas).gameObject.AddComponent<GuideCanvas>();
        guide.onGuideFinished = new UnityEngine.Events.UnityEvent();
        guide.guideLeft = Hint("GuideLeft", guide.transform);
        guide.guideRight = Hint("GuideRight", guide.transform);
        guide.guideZoom = Hint("GuideZoom", guide.transform);
        guide.guideGameRule = Hint("GuideGameRule", guide.transform);

        var report = Make.Ui("ReportCanvas", canvas);
        report.gameObject.AddComponent<CanvasGroup>();
        var board = report.gameObject.AddComponent<ReportCanvas>();
        board.trophyGolden = Make.Art("UI/TrophyGolden");
        board.trophySilver = Make.Art("UI/TrophySilver");
        board.trophyBronze = Make.Art("UI/TrophyBronze");
        report.gameObject.SetActive(false);

        var time = Make.Label("RemainTimeText", canvas, 0, 480).gameObject.AddComponent<RemainTimeText>();
        time.countdownColor = new Color(1, 0, 0, 1);

        // Made last, so that every part it drives has started before it starts the round.
        var flow = Make.Add<GameFlowManager>("GameFlowManager");
        flow.map = map;
        flow.aStar = aStar;
        flow.readyCanvas = countdown;
        flow.guideCanvas = guide;
        flow.reportCanvas = board;
        flow.remainTimeText = time;
        flow.readyToExitPanel = Make.Picture("ReadyToExitPanel", canvas, "UI/ReadyToExit").gameObject;
    }

    static Image Hint(string name, Transform parent)
    {
        var image = Make.Picture(name, parent, "UI/" + name);
        image.color = new Color(1, 1, 1, 0);
        return image;
    }
}
