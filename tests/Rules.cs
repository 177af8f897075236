/*
 * Each test checks one rule that the job tests rely on, booting and driving the game through the
 * Game helpers. Rows reads the board rows currently under the report canvas.
 */
using System.Collections.Generic;
using System.Linq;
using Fensanex.ThirdSDKOrientedMiddleware;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the jobs rest on, related cases grouped.
public class Rules : Game
{
    static ReportItem[] Rows => Flow.reportCanvas.GetComponentsInChildren<ReportItem>();

    [Fact]
    public void ScoreCounter_EventOnRiseOnlyLoweringSilent()
    {
        Boot();
        Play();
        var sc = Sc(Cars[0]);
        var got = new List<int>();
        // score works out as 500 per kill plus 1000 per snatch, and OnScore reports that unit on
        // any rise, however large: 0 to 3 kills gives 500, 0 to 2 snatches gives 1000.
        sc.OnScore.AddListener(got.Add);
        sc.killCount = 3;
        sc.snatchFlagCount = 2;
        // Lowering or repeating a count raises no event; the end score is 1 × 500 + 0 × 1000 =
        // 500.
        sc.killCount = 1;
        sc.snatchFlagCount = 2;
        sc.snatchFlagCount = 0;
        Assert.Equal(new[] { 500, 1000 }, got);
        Assert.Equal(500, sc.score);
    }

    [Fact]
    public void NeverPaid_EndsWithAnyPaidItemInitForcesParkFree()
    {
        Boot();
        Assert.True(State.neverPaid);
        Pay("CARS");
        Assert.False(State.neverPaid);
        // Clears Park's saved state, yet after Reboot Park is available again and the paid cars
        // stay available.
        PlayerPrefs.SetInt("FensanexDodgem_Map_0", 0);
        Reboot();
        Assert.Equal((A, A), (State.mapList[0], State.carList));
        // Once any item is paid, a locked map sends its pay request at once instead of opening the
        // buy page.
        ToCars("Island");
        Assert.False(Menu.buyPage.gameObject.activeSelf);
        Assert.Contains("[pay] request DODGEM_MAP_ISLAND", Log);
        // UpArrow from item 0 reaches a car that is unlocked by the cars purchase, so submit picks
        // RedAdvanced and loading starts.
        Run("select Park", "submit", "wait 0.5", "key UpArrow", "wait 0.1", "submit", "wait 0.1");
        Assert.Equal((CarAppearances.RedAdvanced, "GameLoader"), (GameFlowManager.appearance1P, Scene));
    }

    [Fact]
    public void CarGrid_WrapsAndSkipsOtherPlayersSlot()
    {
        Boot();
        ToCars();
        var seen = new List<(int, int)>();
        foreach (var step in new[] { "1 UIHorizontal 1", "2 Confrim 1", "1 UIHorizontal 1", "1 UIHorizontal -1", "2 UIHorizontal -1", "1 UIHorizontal -1", "1 UIVertical -1" })
        {
            var a = step.Split(' ');
            // The confirm step is a press; each axis step is reset to 0, then 0.4 passes before
            // the next move.
            Run(a[1] == "Confrim" ? "press " + step : "axis " + step, "wait 0.1", $"axis {a[0]} {a[1]} 0", "wait 0.4");
            seen.Add((ChooseCarPanel.index1P, ChooseCarPanel.index2P));
        }
        // Player 1 goes right from 0 to 1; player 2 confirms on 2; player 1 skips 2 to reach 3 and
        // back to 1; player 2 moving left from 2 skips player 1's slot to 0; player 1 left wraps
        // to 15, and up goes 15 − 8 = 7.
        Assert.Equal(new[] { (1, -1), (1, 2), (3, 2), (1, 2), (1, 0), (15, 0), (7, 0) }, seen);
    }

    [Fact]
    public void Gating_BuyPagesWithoutOutrightPurchasePayAtOnceWithIt()
    {
        Boot();
        ToCars();
        // UpArrow picks a locked car, so submit opens the buy page with only its car part.
        Run("key UpArrow", "wait 0.1", "submit", "wait 0.5");
        Assert.Equal((true, false), (Menu.buyPage.buyCar.activeSelf, Menu.buyPage.buyMap.activeSelf));
        // Buying the cars prints one request, and Back returns to the car panel.
        Run("select Cars", "submit", "tap 1 Back", "wait 0.5");
        Assert.Equal((Vector2.zero, 1), (At(Menu.chooseCarPanel), Lines("request DODGEM_CARS")));
        TSOM.Instance.SetMetaData("OutrightPurchase", "true");
        Reboot();
        ToCars("Island");
        // With outright purchase both the locked map and the locked car send their request at
        // once, with no buy page, and the scene stays Menu.
        Run("select Park", "submit", "wait 0.5", "key UpArrow", "wait 0.1", "submit", "wait 0.5");
        Assert.False(Menu.buyPage.gameObject.activeSelf);
        Assert.Equal((1, 2, "Menu"), (Lines("request DODGEM_MAP_ISLAND"), Lines("request DODGEM_CARS"), Scene));
    }

    [Fact]
    public void Board_TiedTopAllRankOneRedGoldThenPlaces()
    {
        Boot();
        Play();
        Run("wait 23");
        Assert.True(Flow.finished);
        var c = Cars;
        foreach (var s in c.Select(Sc))
        {
            // Clears every count after the round ends, so only the three set below count.
            s.snatchFlagCount = s.killCount = 0;
        }
        Sc(c[5]).snatchFlagCount = Sc(c[2]).snatchFlagCount = Sc(c[7]).killCount = 1;
        Run("wait 1.3");
        var board = Flow.reportCanvas;
        // The two 1000 rows share rank 1 and the 500 row is rank 3, while lower rows get their own
        // places; the first four rows show rank, car ID, counts and the last three letters of the
        // score font name, "red" at the top and "ite" below.
        Assert.Equal(
            "1 Yellow Bot 1000/1/0 red,1 Blue Bot 1000/1/0 red,3 Black Bot 500/0/1 ite,4 Player One 0/0/0 ite,5,6,7,8",
            string.Join(",", Rows.Select((r, i) => i < 4 ? $"{r.rankValue.text} {r.nickname.text} {r.score.text}/{r.snatch.text}/{r.kill.text} {r.score.font.name[^3..]}" : r.rankValue.text)));
        // Both tied leaders get gold and rank 3 gets bronze; no row shows silver.
        Assert.Equal(new[] { board.trophyGolden, board.trophyGolden, board.trophyBronze }, Rows.Where(r => r.trophy.gameObject.activeSelf).Select(r => r.trophy.sprite));
    }

    // In the countdown, while the cars stand still: the other death types, and kill credit within 1 s of the last touch.
    [Fact]
    public void CarDie_TypesPlayOutKillCreditOneSecondFromLastTouch()
    {
        Boot();
        Play();
        var c = Cars;
        // Cars 5 and 7 touch cars 4 and 6; 0.8 later only car 5 is touched again.
        c[5].transform.position = c[4].transform.position + Vector3.up * 0.9f;
        c[7].transform.position = c[6].transform.position + Vector3.up * 0.9f;
        Run("wait 0.8");
        c[5].transform.position = c[4].transform.position + Vector3.up * 0.9f;
        Run("wait 0.3");
        // A Destroy death stops the car at once.
        c[7].Die("Destroy");
        Assert.Equal(Vector2.zero, c[7].attachedRigidbody2D.velocity);
        Run("wait 0.5");
        c[5].Die("IceCrash");
        c[1].Die();
        c[2].Die("Fall");
        // Car 5 dies 0.8 after its last touch, so car 4 gets 500; car 7 died 1.1 after its touch,
        // so car 6 gets nothing.
        Assert.Equal((500, 0), (Sc(c[4]).score, Sc(c[6]).score));
        Run("wait 1.1");
        var dead = new[] { c[1], c[2], c[5], c[7] };
        // 1.1 after death the x scale, to one decimal, is 1 for a plain death, 0.7 for Fall, 0 for
        // IceCrash and 1 for Destroy; all four are dead with colliders off.
        Assert.Equal(new[] { 1, 0.7f, 0, 1 }, dead.Select(x => Mathf.Round(x.transform.localScale.x * 10) / 10));
        Assert.All(dead, x => Assert.False(x.isAlive || x.attachedCollider2D.enabled));
    }

    [Fact]
    public void Laser_WarningZoneBendsBotPaths()
    {
        Boot();
        Pay("MAP_SCIFI");
        Play("SciFi");
        var zone = All<LaserEmitter>()[0].warningRange;
        // Steps until the laser's warning zone is active.
        while (!zone.activeSelf)
        {
            Engine.Step();
        }
        float x = zone.transform.position.x;
        Pathfinding.Path path = null;
        Cars[1].GetComponent<Pathfinding.Seeker>().StartPath(new Vector3(x - 3, 0, 0), new Vector3(x + 3, 0, 0), p => path = p);
        Engine.Step();
        // A path from 3 left to 3 right of the zone detours beyond |y| = 4 and never runs within 1
        // of the zone's x inside |y| < 4.
        Assert.Contains(path.vectorPath, p => Mathf.Abs(p.y) > 4);
        Assert.DoesNotContain(path.vectorPath, p => Mathf.Abs(p.x - x) < 1 && Mathf.Abs(p.y) < 4);
    }

    [Fact]
    public void SlowDown_OverlappingCallsRestoreStartValues()
    {
        Boot();
        Play();
        var car = Cars[1];
        // The start values are 27 and 12; two overlapping calls divide them by 5 twice: 27 / 25 =
        // 1.08 and 12 / 25 = 0.48 show as 1.1 and 0.5.
        car.SlowDown(5);
        Run("wait 2");
        car.SlowDown(5);
        Assert.Equal("1.1 0.5", $"{car.normalSpeed:0.#} {car.impactForce:0.#}");
        // The first call's expiry restores one factor: 5.4 and 2.4.
        Run("wait 3.1");
        Assert.Equal("5.4 2.4", $"{car.normalSpeed:0.#} {car.impactForce:0.#}");
        Run("wait 2");
        // After the second expires the values are back at the start, 27 and 12.
        Assert.Equal("27 12", $"{car.normalSpeed:0.#} {car.impactForce:0.#}");
    }

    [Fact]
    public void RoundExit_TwoBackPressesWithinTwoSeconds()
    {
        Boot();
        Play();
        Run("tap 1 Back");
        // One Back shows the exit panel, which is hidden again after 2.1.
        Assert.True(Flow.readyToExitPanel.activeSelf);
        Run("wait 2.1");
        Assert.False(Flow.readyToExitPanel.activeSelf);
        // A Back 1 s later only shows the panel again; a further Back inside the 2 s leaves the
        // round, printing failLevel.
        Run("tap 1 Back", "wait 1");
        Assert.Equal("Park", Scene);
        Run("tap 1 Back");
        Assert.Contains("[analytics] failLevel 危机停车场", Log);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void Restart_LeavesNoFlagTimerOrBoardRowBehind()
    {
        Boot();
        Play();
        Run("wait 24.2");
        Assert.Equal(8, Rows.Length);
        // Confirm on the board restarts the round.
        Run("tap 1 Confrim");
        Assert.False(Flow.finished || Flow.reportCanvas.gameObject.activeSelf);
        Assert.Empty(All<ReportItem>());
        Assert.Empty(ActionTimerManager.instance.tokens);
        // One Target remains, back at (0, 0.5, 0); each car is alive, blocked, scored 0 and on its
        // spawn point, and the timer reads 20.
        Assert.Equal(new Vector3(0, 0.5f, 0), All<SpriteRenderer>().Single(r => r.name == "Target").transform.position);
        Assert.All(Cars.Select((x, i) => (x, i)), p => Assert.True(p.x.isAlive && p.x.isBlocking && Sc(p.x).score == 0 && Near(p.x.transform.position, SpawnPoints.GetSpawnPoint(p.i).position)));
        Assert.Equal("20", Flow.remainTimeText.GetComponent<Text>().text);
        Run("wait 24.2");
        // The second board again has 8 rows and 3 trophies, so no rows from the first round
        // remain.
        Assert.Equal((8, 3), (Rows.Length, Rows.Count(r => r.trophy.gameObject.activeSelf)));
    }
}
