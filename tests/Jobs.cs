/*
 * Each test boots the game, drives it with host commands and checks scene objects, the game's
 * statics and the captured log. Together they cover the menu, purchases, loading, round setup,
 * driving, bumping, the flag, hazards, the HUD, the results board, phone players, TV remote keys,
 * effects and the helper extensions.
 */
using System;
using System.Linq;
using System.Text;
using Fensanex.ThirdSDKOrientedMiddleware;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job, started as the program starts it.
public class Jobs : Game
{
    [Fact]
    public void Boot_ParkFreeMetadataReadMenuOpens()
    {
        Boot();
        Run("wait 0.1");
        // With default metadata the menu opens, outright purchase is off and only the first map,
        // Park, is available.
        Assert.Equal(("Menu", false), (Scene, State.outrightPurchase));
        Assert.Equal(new[] { A, N, N, N }, State.mapList);
        // The new metadata is checked only after Reboot, which builds a new GameState through the
        // Preloader.
        TSOM.Instance.SetMetaData("OutrightPurchase", "true");
        Reboot();
        Assert.True(State.outrightPurchase);
    }

    [Fact]
    public void Menu_ConfirmInBackOutEscapeTwiceQuits()
    {
        Boot();
        ToMaps();
        Assert.Equal(Vector2.zero, At(Menu.chooseMapPanel));
        // Back slides the map panel out to x = 1920.
        Run("tap 1 Back", "wait 0.5");
        Assert.Equal(1920, At(Menu.chooseMapPanel).x);
        // The first Escape only arms the exit, swapping the press-to-start image for the
        // ready-to-exit image; after 2.1 it is disarmed, so a quit takes two Escapes in a row.
        Run("key Escape");
        Assert.Equal((true, false), (Menu.readyToExitImage.enabled, Menu.pressToStartImage.enabled));
        Run("wait 2.1");
        Assert.True(Menu.pressToStartImage.enabled);
        Run("key Escape");
        Assert.False(Application.quitRequested);
        Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MapChoice_FreeOpensCarsLockedOpensBuyPage()
    {
        Boot();
        ToCars();
        Assert.Equal((Vector2.zero, false), (At(Menu.chooseCarPanel), Menu.chooseMapPanel.gameObject.activeSelf));
        // Island is locked at boot, so submitting it opens the buy page instead of the car panel,
        // and no pay line is printed yet.
        Run("tap 1 Back", "wait 0.5", "select Island", "submit", "wait 0.5");
        Assert.Equal((Vector2.zero, "ISLAND"), (At(Menu.buyPage), Menu.buyPage.buyItem));
        Assert.DoesNotContain("[pay]", Log);
    }

    [Fact]
    public void CarChoice_MarkersBarsBackSubmitSecondVisit()
    {
        Boot();
        ToCars();
        var panel = Menu.chooseCarPanel;
        // Player 2 pushing the axis before confirming leaves index2P at -1.
        Run("key RightArrow", "wait 1", "axis 2 UIHorizontal 1", "wait 0.1", "axis 2 UIHorizontal 0");
        Assert.Equal(-1, ChooseCarPanel.index2P);
        // Player 2's confirm puts its marker on item 2, since player 1 already sits on item 1
        // after RightArrow.
        Run("tap 2 Confrim");
        Assert.Equal(At(panel.carItems[2].uiObject), At(panel.CarMark2P));
        Run("axis 2 UIHorizontal 1", "wait 0.1", "axis 2 UIHorizontal 0", "tap 2 Confrim");
        Assert.Equal((1, 3), (ChooseCarPanel.index1P, ChooseCarPanel.index2P));
        Assert.Equal((At(panel.carItems[1].uiObject), At(panel.carItems[3].uiObject)), (At(panel.CarMark1P), At(panel.CarMark2P)));
        var bars = panel.carPerformance1P;
        // Player 1 is on item 1, whose bars read 0.7, 0.3 and 0.5, formatted with at most three
        // decimals.
        Assert.Equal("0.7 0.3 0.5", $"{bars.speedBar.progressValue:0.###} {bars.steerBar.progressValue:0.###} {bars.impactBar.progressValue:0.###}");
        // Going back to maps and choosing Park again keeps both cursors; selecting Orange and
        // submitting sets the appearances and starts the GameLoader scene for Park.
        Run("tap 1 Back", "wait 0.5", "select Park", "submit", "wait 0.5", "select Orange", "submit", "wait 0.1");
        Assert.Equal((CarAppearances.Orange, CarAppearances.Green), (GameFlowManager.appearance1P, GameFlowManager.appearance2P));
        Assert.Equal(("Park", "GameLoader"), (GameLoader.nextScene, Scene));
        Assert.Contains("[analytics] onEvent 使用车辆", Log);
        // 28.4 covers loading, countdown and the round; two Backs leave the round and the click
        // reopens the map panel.
        Run("wait 28.4", "tap 1 Back", "tap 1 Back", "wait 0.5", "click", "wait 0.5");
        Assert.Equal(Vector2.zero, At(Menu.chooseMapPanel));
        Run("select Park", "submit", "wait 0.5");
        panel = Menu.chooseCarPanel;
        // On the second visit the cursors reset to player 1 on item 0 with no player 2, and item 0
        // is the EventSystem's selected object.
        Assert.Equal((0, -1, panel.carItems[0].uiObject.gameObject), (ChooseCarPanel.index1P, ChooseCarPanel.index2P, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject));
        Assert.Equal(0.6f, panel.carPerformance1P.targetImpactValue, 3);
        Run("submit", "wait 4.2");
        // A round started without player 2 leaves appearance2P at None and one PlayerController
        // enabled.
        Assert.Equal((CarAppearances.None, 1), (GameFlowManager.appearance2P, Cars.Count(c => c.GetComponent<PlayerController>().enabled)));
    }

    [Fact]
    public void BuyPage_ShowsMapAndPriceAsksProductsBackReturns()
    {
        Boot();
        ToCars("Iceland");
        var page = Menu.buyPage;
        Assert.Equal(page.unlock_map_12RMB, page.buyMap.GetComponent<Image>().sprite);
        // Skip(1) drops buyMap's own Image, because GetComponentsInChildren includes the object
        // itself; the single child image is named Iceland.
        Assert.Equal(new[] { "Iceland" }, page.buyMap.GetComponentsInChildren<Image>().Skip(1).Select(i => i.name));
        Run("select Map", "submit");
        Assert.Equal(At(page.buyMap.transform), At(page.highlight));
        // Submitting Map and then All prints one pay request each, and without an answer the map
        // stays locked.
        Run("select All", "submit");
        Assert.Equal((1, 1), (Lines("request DODGEM_MAP_ICELAND"), Lines("DODGEM_ALL unpaid")));
        Assert.Equal(N, State.mapList[2]);
        // Back hides the buy page and brings the map panel back to the origin.
        Run("tap 1 Back", "wait 0.5");
        Assert.False(page.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, At(Menu.chooseMapPanel));
    }

    [Fact]
    public void Loading_ChosenPreviewWhileBarFillsThenMap()
    {
        Boot();
        // Paying first unlocks SciFi, so ToCars reaches the car panel.
        Pay("MAP_SCIFI");
        ToCars("SciFi");
        Run("submit", "wait 2");
        var loader = All<GameLoader>()[0];
        // Two seconds after submit, only the chosen map's preview is active, the bar is between
        // 0.2 and 0.8 and a Laser sprite shows.
        Assert.Equal(new[] { "Sci-Fi" }, loader.maps.Where(m => m.activeSelf).Select(m => m.name));
        Assert.True(loader.progressBar.progressValue is > 0.2f and < 0.8f && Shows("Laser"));
        // The switch to the map comes between 3.9 and 4.1 after submit.
        Run("wait 1.9");
        Assert.Equal("GameLoader", Scene);
        Run("wait 0.2");
        Assert.Equal("Sci-Fi", Scene);
    }

    [Theory]
    [InlineData("Island", 1f, 1f, 1.2f)]
    [InlineData("Iceland", 1.2f, 1.2f, 1f)]
    public void MatchSetup_CarsPlayersTuningCountdownTimer(string map, float speed, float turn, float impact)
    {
        Boot();
        Pay("MAP_" + map.ToUpperInvariant());
        ToCars(map);
        string Tuning(Car c, float s, float t, float i) => $"{c.normalSpeed * s:0.#} {c.turnSpeed * t:0.#} {c.impactForce * i:0.#}";
        // Expected tuning per appearance is the prefab's value times the map factors, to one
        // decimal: on Island impact × 1.2, on Iceland speed and turn × 1.2.
        var plain = Menu.chooseCarPanel.carItems.Select(x => x.Prefab.GetComponent<Car>()).ToDictionary(x => x.appearance, x => Tuning(x, speed, turn, impact));
        // RightArrow moves player 1 to Orange and player 2's confirm lands on the next free car,
        // Yellow.
        Run("key RightArrow", "wait 0.4", "tap 2 Confrim", "submit", "wait 4.2");
        var cars = Cars;
        // The cars come back as both players first, then six bots in a fixed order.
        Assert.Equal("Player One,Player Two,Red Bot,Green Bot,Lightblue Bot,Blue Bot,Purple Bot,Black Bot", string.Join(",", cars.Select(c => c.carID)));
        Assert.Equal((CarAppearances.Orange, CarAppearances.Yellow), (cars[0].appearance, cars[1].appearance));
        Assert.Equal(new[] { 1, 2 }, cars.Select(c => c.GetComponent<PlayerController>()).Where(p => p.enabled).Select(p => p.playerIndex));
        // Each spawned car's own values equal the expected tuning, so the map factors are applied
        // once.
        Assert.All(cars, c => Assert.Equal(plain[c.appearance], Tuning(c, 1, 1, 1)));
        // At 7.0 after submit the cars are still blocked and no timer runs; by 7.2 the countdown
        // image is gone, the cars are free and MainCountDown is running.
        Run("wait 2.8");
        Assert.True(ActionTimerManager.instance.tokens.Count == 0 && cars.All(c => c.isBlocking));
        Run("wait 0.2");
        Assert.False(Flow.readyCanvas.countdownImage.enabled || cars.Any(c => c.isBlocking));
        Assert.Contains("MainCountDown", ActionTimerManager.instance.tokens.Keys);
    }

    [Fact]
    public void Driving_PlayerAfterBlinkBotsToFlag()
    {
        Boot();
        Play();
        // At the round start the player's collider is off while it blinks.
        Run("wait 3");
        var me = Cars[0];
        var flag = TargetSpawner.instance.currentTarget.position;
        float Gap() => Cars.Skip(1).Sum(c => Vector3.Distance(c.transform.position, flag));
        float gap = Gap();
        Assert.False(me.attachedCollider2D.enabled);
        Run("wait 0.3");
        // 0.3 later the player is still translucent and the bots together are over 1 unit nearer
        // the flag.
        Assert.True(me.attachedSpriteRenderer.color.a < 1 && Gap() < gap - 1);
        Assert.Contains(Cars, c => c.isZooming);
        var start = me.transform.position;
        Run("axis 1 Vertical 1", "wait 0.5", "axis 1 Vertical 0");
        // Forward input ends the blink: collider on, alpha 1, car zooming.
        Assert.Equal((true, 1f, true), (me.attachedCollider2D.enabled, me.attachedSpriteRenderer.color.a, me.isZooming));
        var moved = me.transform.position - start;
        // The move projected on the car's up vector is above 1, so it drove forward, not sideways.
        Assert.True(moved.x * me.transform.up.x + moved.y * me.transform.up.y > 1);
        float heading = me.attachedRigidbody2D.rotation;
        // Holding Left for 0.5 turns the car by 90 degrees, checked to 0 decimals.
        Run("press 1 Left", "wait 0.5", "release 1 Left");
        Assert.Equal(heading + 90, me.attachedRigidbody2D.rotation, 0);
        // Pressing Left and Right together does not stop the car from zooming.
        Run("press 1 Left", "press 1 Right", "wait 0.1");
        Assert.True(me.isZooming);
    }

    [Fact]
    public void Bumping_PushKillCreditRespawnBlink()
    {
        Boot();
        Play();
        var c = Cars;
        // Cars 3 and 5 are placed 0.9 from cars 2 and 4, with car 4 zooming, so one Step resolves
        // both bumps: velocities 11, -16 and 17, to one decimal.
        c[3].transform.position = c[2].transform.position + Vector3.right * 0.9f;
        c[4].isZooming = true;
        c[5].transform.position = c[4].transform.position + Vector3.up * 0.9f;
        Engine.Step();
        Assert.Equal("11 -16 17", $"{c[3].attachedRigidbody2D.velocity.x:0.#} {c[2].attachedRigidbody2D.velocity.x:0.#} {c[5].attachedRigidbody2D.velocity.y:0.#}");
        Run("wait 0.5");
        // Car 3 dies 0.5 after being bumped by car 2, which gets 500 for the kill.
        c[3].Die("Crash");
        Assert.Equal(500, Sc(c[2]).score);
        // 2.1 after death car 3 is back at its spawn point at full scale, but still dead and
        // translucent; 1.5 later it is alive, solid and opaque.
        Run("wait 2.1");
        Assert.True(Near(SpawnPoints.GetSpawnPoint(3).position, c[3].transform.position) && c[3].transform.localScale == Vector3.one);
        Assert.True(c[3].attachedSpriteRenderer.color.a < 1 && !c[3].isAlive);
        Run("wait 1.5");
        Assert.Equal((true, true, 1f), (c[3].isAlive, c[3].attachedCollider2D.enabled, c[3].attachedSpriteRenderer.color.a));
    }

    // The other cars are held still (blocked), so that only the cars under test reach the flag.
    [Fact]
    public void Flag_HeldThreeSecondsScoresDeathDropsIt()
    {
        Boot();
        Play();
        var flag = TargetSpawner.instance.currentTarget;
        // The first four children of spawnPointsRoot; the first flag stands on the first of them.
        var points = Enumerable.Range(0, 4).Select(i => TargetSpawner.instance.spawnPointsRoot.GetChild(i).position).ToArray();
        Assert.Equal(points[0], flag.position);
        Run("wait 3");
        var c = Cars;
        // Blocks every car except 2 and 3.
        Array.ForEach(c, x => x.isBlocking = x != c[2] && x != c[3]);
        c[2].transform.position = flag.position;
        Run("wait 2");
        // Two seconds after car 2 reaches the flag it is the flow's target, each car from index 3
        // on aims at it, and the flag moves with it.
        Assert.Same(c[2].gameObject, Flow.target);
        Assert.All(c.Skip(3), x => Assert.Same(c[2].gameObject, x.GetComponent<AIController>().target));
        Assert.Equal(c[2].transform.position, flag.position);
        // Car 3 takes the flag from car 2 within 2.5, and car 2 has scored nothing for its short
        // hold.
        c[3].transform.position = flag.position;
        Run("wait 2.5");
        Assert.Equal((c[3].gameObject, 0), (Flow.target, Sc(c[2]).score));
        Run("wait 0.6");
        // Car 3's hold reaches its score 0.6 later, 1000, and a new flag appears on one of the
        // four points.
        Assert.Equal(1000, Sc(c[3]).score);
        flag = TargetSpawner.instance.currentTarget;
        Assert.Contains(flag.position, points);
        c[3].isBlocking = true;
        c[2].transform.position = flag.position;
        Run("wait 0.1");
        // Car 2 dies holding the new flag; a second later only MainCountDown remains as a timer
        // and the flag is back on a spawn point.
        c[2].Die("Crash");
        Run("wait 1");
        Assert.Equal(new[] { "MainCountDown" }, ActionTimerManager.instance.tokens.Keys);
        Assert.Contains(TargetSpawner.instance.currentTarget.position, points);
    }

    [Theory]
    [InlineData("Park", "Missile", null)]
    [InlineData("Iceland", "IceBall", "IceCrash")]
    [InlineData("SciFi", "Laser", null)]
    [InlineData("Island", null, "Fall")]
    public void Hazards_WarnThenHitEdgesKill(string map, string hazard, string edgeDeath)
    {
        Boot();
        Pay("MAP_" + map.ToUpperInvariant());
        Play(map);
        Run("wait 3");
        var edge = Cars[2];
        // x = 10.2 lies past the map edge: on Park and SciFi the car lives, on Iceland IceCrash
        // sets its x scale to 0, and on Island it falls.
        edge.transform.position = new Vector3(10.2f, 0, 0);
        Run("wait 0.1");
        Assert.Equal((edgeDeath == null, edgeDeath == "IceCrash"), (edge.isAlive, edge.transform.localScale.x == 0));
        bool warned = false;
        SpriteRenderer hit = null;
        // Steps until a sprite named after the hazard is within |x| < 8 and |y| < 4, noting
        // whether a warning showed first; the laser's warning is named "WarningRange". Island has
        // no hazard, so the loop is skipped.
        while (hazard != null && hit == null)
        {
            Engine.Step();
            warned |= Shows(hazard == "Laser" ? "WarningRange" : "Warning");
            hit = All<SpriteRenderer>().FirstOrDefault(r => r.name == hazard && Mathf.Abs(r.transform.position.x) < 8 && Mathf.Abs(r.transform.position.y) < 4);
        }
        var car = Cars.Skip(3).First(x => x.isAlive);
        // Moves the first living car from index 3 on onto the hazard, or leaves it in place when
        // there is none.
        car.transform.position = hit != null ? hit.transform.position : car.transform.position;
        Engine.Step();
        // Missiles and lasers kill, a missile also shrinks the car to scale 0, and an ice ball
        // leaves the car alive with normalSpeed 6 instead of 24.
        Assert.Equal((hazard != null, hazard is not ("Missile" or "Laser"), hazard == "Missile" ? 0f : 1f, hazard == "IceBall" ? 6f : 24f), (warned, car.isAlive, car.transform.localScale.x, Mathf.Round(car.normalSpeed)));
    }

    [Fact]
    public void Hud_TimeInfoMarkPopupsLastTenSeconds()
    {
        Boot();
        Play();
        Run("wait 3.5");
        var me = Cars[0];
        var info = All<PlayersInfoItem>().Single();
        var time = Flow.remainTimeText.GetComponent<Text>();
        var mark = All<GameObjectTracker>().Single().transform.position;
        // 3.5 into the round the timer reads 19, and the info item shows the player's car ID.
        Assert.Equal(("19", "Player One"), (time.text, info.username.text));
        // The tracker mark sits 0.8 above the player.
        Assert.Equal((me.transform.position.x, me.transform.position.y + 0.8f), (mark.x, mark.y));
        float y = me.transform.position.y;
        // One snatch and one kill make 1500; a second later the score text is scaled above 1.1.
        Sc(me).snatchFlagCount++;
        Sc(me).killCount++;
        Run("wait 1");
        Assert.True(info.score.text == "1500" && info.score.rectTransform.localScale.x > 1.1f);
        // The two popups, Score1000 and Score500, have risen more than 1 above the car and are
        // fading below alpha 0.7; two seconds later none remain.
        Assert.Equal("Score1000 Score500", string.Join(" ", All<FloatingSprite>().Where(p => p.transform.position.y > y + 1 && p.GetComponent<SpriteRenderer>().color.a < 0.7f).Select(p => p.name)));
        Run("wait 2");
        Assert.Empty(All<FloatingSprite>());
        Run("wait 7");
        // With 9 seconds left the time text is less green.
        Assert.True(time.text == "9" && time.color.g < 0.9f);
        Run("wait 11");
        // The last seconds play "Du" nine times and the whistle once, and the timer is hidden
        // after the round.
        Assert.Equal((9, 1, false), (Lines("SoundEffects/Du"), Lines("SoundEffects/Whistle"), time.gameObject.activeSelf));
    }

    [Fact]
    public void Results_BoardPhonesHazardsRestBackTwice()
    {
        Boot(true);
        Run("wait 0.5", "join 1 Alice", "join 2 Bob");
        Play();
        // 24.2 after Play ends the round and builds the board.
        Run("wait 24.2");
        var rows = Flow.reportCanvas.GetComponentsInChildren<ReportItem>();
        var scores = rows.Select(r => int.Parse(r.score.text)).ToArray();
        Assert.Equal(8, rows.Length);
        // Rows are ordered by descending score.
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        Assert.Contains(rows, r => r.nickname.text == "Bob");
        // Each phone gets one screen message: player 1 the result, player 2 a message.
        Assert.Equal((1, 1), (Lines("player 1 shows Result"), Lines("player 2 shows Message")));
        // Checks twenty 0.5 waits in turn and fails on the first that shows a Warning sprite.
        Assert.DoesNotContain(Enumerable.Range(0, 20), _ =>
        {
            Run("wait 0.5");
            return Shows("Warning");
        });
        Run("tap 1 Back", "tap 1 Back");
        // Two Backs leave the board for the menu and print finishLevel once.
        Assert.Equal((1, "Menu"), (Lines("finishLevel 危机停车场"), Scene));
    }

    [Fact]
    public void PhonePlayers_TakeCarsInRoundLeaveHandsBackRejoin()
    {
        Boot(true);
        Run("wait 0.5", "join 1 Alice");
        ToCars();
        // Player 2 joins during loading; once the round runs, cars 0 and 1 carry the players'
        // names, car 0's AI is off and player 1 is told to show the game screen.
        Run("submit", "wait 1", "join 2 Bob", "wait 3.2");
        var c = Cars;
        Assert.Equal(("Alice", "Bob", false, 1), (c[0].carID, c[1].carID, c[0].GetComponent<AIController>().enabled, Lines("player 1 shows Game")));
        // A phone player joining mid-round takes car 2, a bot, as player 3, with its AI off and a
        // third info item.
        Run("wait 4", "join 3 Carol");
        var carol = c[2].GetComponent<PlayerController>();
        Assert.Equal(("Carol", 3, true, false, 1, 3), (c[2].carID, carol.playerIndex, carol.enabled, c[2].GetComponent<AIController>().enabled, Lines("player 3 shows Game"), All<PlayersInfoItem>().Length));
        // Leaving hands car 2 back to its AI and removes the info item.
        Run("leave 3", "wait 0.1");
        Assert.Equal((false, true, 2), (carol.enabled, c[2].GetComponent<AIController>().enabled, All<PlayersInfoItem>().Length));
        Run("join 4 Dave", "join 3 Carol", "wait 0.1");
        // After two more joins the trackers follow exactly the first four cars; names are sorted
        // so order does not matter.
        Assert.Equal(c.Take(4).Select(x => x.name).Order(), All<GameObjectTracker>().Select(m => m.target.name).Order());
    }

    [Fact]
    public void TvRemoteKeys_DriveRemoteButtons()
    {
        Boot();
        Run("wait 0.5", "key Space", "wait 0.5");
        Assert.Equal(Vector2.zero, At(Menu.chooseMapPanel));
        // Escape closes the map panel and JoystickButton0 opens it again, as Space did.
        Run("key Escape", "wait 0.5", "key JoystickButton0", "wait 0.5");
        Assert.Equal(Vector2.zero, At(Menu.chooseMapPanel));
        // Right then Down moves from 0 to 1 to 9, as the car grid's rows are 8 wide.
        Run("select Park", "submit", "wait 0.5", "key RightArrow", "wait 0.4", "key DownArrow", "wait 0.4");
        Assert.Equal(9, ChooseCarPanel.index1P);
        Run("key LeftArrow", "wait 0.4", "key UpArrow", "wait 0.4");
        Assert.Equal(0, ChooseCarPanel.index1P);
        // The Menu key prints Remote_Menu once; Escape goes back from the car panel to the map
        // panel.
        Run("key Menu", "key Escape", "wait 0.5");
        Assert.Equal((1, Vector2.zero), (Lines("Remote_Menu"), At(Menu.chooseMapPanel)));
    }

    [Fact]
    public void Effects_StripsPreviewsGuideEffectsEnd()
    {
        Boot();
        Run("wait 1.1");
        var strip = All<MessagePanel>()[0].messageTop;
        // 1.1 after boot the top strip is at x = 0 and shows the laser and missile previews; by
        // 6.3 it has slid to -1920.
        Assert.True(At(strip).x == 0 && Shows("Laser") && Shows("Missile"));
        Run("wait 5.2");
        Assert.Equal(-1920, At(strip).x);
        Play();
        var guide = All<GuideCanvas>().Single();
        Run("wait 1.9");
        // The left guide shows first and the "Guide" preference is saved as "True"; 3 seconds
        // later the right guide takes over.
        Assert.True(guide.guideLeft.color.a > 0.8f && guide.guideRight.color.a == 0 && PlayerPrefs.GetString("Guide") == "True");
        Run("wait 3");
        Assert.True(guide.guideRight.color.a > 0.8f && guide.guideLeft.color.a == 0);
        var effects = PathologicalGames.PoolManager.Pools["Effects"];
        // Two passes, so the second spawns reuse pooled effects; each pass shows the explosion and
        // one FX_AutoDeactive, both gone after 1.1.
        for (int i = 0; i < 2; i++)
        {
            effects.Spawn("Explosion", Vector3.zero, Quaternion.identity);
            effects.Spawn("Skull", Vector3.zero, Quaternion.identity);
            Assert.Equal((true, 1), (Shows("Explosion"), All<FX_AutoDeactive>().Length));
            Run("wait 1.1");
            Assert.Equal((false, 0), (Shows("Explosion"), All<FX_AutoDeactive>().Length));
        }
    }

    [Fact]
    public void PaidMap_OnlyItUnlocksAndStaysAfterReload()
    {
        Boot();
        ToCars("Iceland");
        Run("select Map", "submit");
        // Submitting Map without payment prints an unpaid request and leaves the map list
        // unchanged.
        Assert.Contains("[pay] DODGEM_MAP_ICELAND unpaid", Log);
        Assert.Equal(new[] { A, N, N, N }, State.mapList);
        Pay("MAP_ICELAND");
        // Append joins the map list and the car state for one check: paying for Iceland unlocks
        // map 2 only, cars stay None.
        Assert.Equal(new[] { A, N, A, N, N }, State.mapList.Append(State.carList));
        Reboot();
        // The unlock survives Reboot, and Iceland then opens the car panel.
        Assert.Equal(new[] { A, N, A, N }, State.mapList);
        ToCars("Iceland");
        Assert.True(Menu.chooseCarPanel.gameObject.activeSelf);
    }

    [Fact]
    public void HelperLibrary()
    {
        var s = new StringBuilder("x");
        // 120 is appended as "120" and -5 as "0", giving "x1200".
        s.AppendPositiveInt(120);
        s.AppendPositiveInt(-5);
        Assert.Equal("x1200", s.ToString());
        ExtensionsStringBuilder.Clear(s);
        Assert.Equal(0, s.Length);
        var b = new Vector2(2, 4);
        // At t = 0.5 both interpolations give the midpoint (1, 2).
        Assert.Equal((new Vector2(1, 2), new Vector2(1, 2)), (Vector2.zero.Lerp(b, 0.5f), Vector2.zero.LerpHalfCos(b, 0.5f)));
        Assert.Equal(90, new Vector2(0, 1).ToDegrees(), 3);
        // ToVector3(7) sets z to 7, ToVector2 drops it and ToVector3() sets z back to 0.
        Assert.Equal(new Vector3(2, 4, 0), b.ToVector3(7).ToVector2().ToVector3());
    }

    [Fact]
    public void PhoneJoinInMenu_FillsHomeSlotLeaveEmptiesIt()
    {
        Boot(true);
        // Joining in the menu fills the home slot matching each player index.
        Run("join 1 Alice", "wait 0.5", "join 2 Bob file:///nowhere/bob.png", "wait 0.1");
        var slots = Menu.GetComponentsInChildren<PlayerItemInHome>(true);
        Assert.Equal(new[] { 1, 2 }, slots.Where(x => x.gameObject.activeSelf).Select(x => x.playerIndex));
        // The avatar sprite is named after the given image path, the flag is carFlags[1], and
        // StarGet prints once.
        Assert.Equal(("Bob", "file:///nowhere/bob.png", Menu.carFlags[1], 1), (slots[1].username.text, slots[1].avatar.sprite.name, slots[1].flag.sprite, Lines("StarGet")));
        // Leaving hides player 2's slot and keeps player 1's.
        Run("leave 2");
        Assert.Equal((false, true), (slots[1].gameObject.activeSelf, slots[0].gameObject.activeSelf));
    }
}
