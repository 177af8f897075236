using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Fensanex.ThirdSDKOrientedMiddleware;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: boots the first scene, feeds script commands in as input and prints the screen.
/// </summary>
public static class Host
{
    // The TV remote's buttons as its custom controller drives player 1: element, action, value.
    static readonly (string, string, float)[] s_remoteMap =
    {
        ("DPAD_CENTER", "Confrim", 1), ("REMOTE_BACK", "Back", 1),
        ("DPAD_LEFT", "Left", 1), ("DPAD_LEFT", "Horizontal", -1), ("DPAD_LEFT", "UIHorizontal", -1),
        ("DPAD_RIGHT", "Right", 1), ("DPAD_RIGHT", "Horizontal", 1), ("DPAD_RIGHT", "UIHorizontal", 1),
        ("DPAD_UP", "Vertical", 1), ("DPAD_UP", "UIVertical", 1), ("DPAD_DOWN", "UIVertical", -1),
    };

    // Pooled objects that show a hazard at work.
    static readonly HashSet<string> s_hazards = new HashSet<string> { "Missile", "IceBall", "Warning", "Laser", "WarningRange" };

    public static void Boot(bool remote)
    {
        Engine.Reset();
        ReInput.Reset();
        FensanexController.playerProfiles.Clear();
        FensanexController.currentGamePlayerIndexs.Clear();
        TSOM.Instance.SetMetaData("OutrightPurchase", null);
        TSOM.Instance.payResultCallback = null;
        Engine.SetLayer(Make.LevelBounds, "LevelBounds");
        Engine.SetLayer(Make.Obstacles, "Obstacles");
        Scenes.Register(remote);
        var controller = ReInput.controllers.GetCustomController(0);
        foreach (var (element, action, value) in s_remoteMap)
        {
            controller.Map(element, 1, action, value);
        }
        SceneManager.LoadScene("Preloader");
        Engine.Step();
    }

    public static void Execute(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "wait":
                Engine.Run(Number(a[1]));
                break;
            case "press":
            case "release":
                ReInput.players.GetPlayer(int.Parse(a[1])).SetButton(a[2], a[0] == "press");
                break;
            case "tap":
                ForOneFrame(down => ReInput.players.GetPlayer(int.Parse(a[1])).SetButton(a[2], down));
                break;
            case "axis":
                ReInput.players.GetPlayer(int.Parse(a[1])).SetAxis(a[2], Number(a[3]));
                break;
            case "key":
                var key = Enum.Parse<KeyCode>(a[1]);
                ForOneFrame(down => Input.SetKey(key, down));
                break;
            case "click":
                ForOneFrame(down => Input.SetMouseButton(0, down));
                break;
            case "select":
                var control = UnityEngine.Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.name == a[1]);
                if (control == null)
                {
                    Console.WriteLine($"no active control named {a[1]}");
                    break;
                }
                EventSystem.current.SetSelectedGameObject(control.gameObject);
                break;
            case "submit":
                var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                if (selected != null)
                {
                    selected.GetComponent<Selectable>().onSubmit.Invoke();
                }
                break;
            case "join":
            case "leave":
                if (FensanexController.instance == null)
                {
                    Console.WriteLine("join and leave need --remote");
                }
                else if (a[0] == "join")
                {
                    FensanexController.instance.Join(new FensanexController.AuthProfile
                    {
                        index = int.Parse(a[1]),
                        username = a[2],
                        avatarUrl = a.Length > 3 ? a[3] : null
                    });
                }
                else
                {
                    FensanexController.instance.Leave(int.Parse(a[1]));
                }
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    // Down for one frame, then up for one.
    static void ForOneFrame(Action<bool> set)
    {
        set(true);
        Engine.Step();
        set(false);
        Engine.Step();
    }

    /// <summary>
    /// The screen as text: scene, selected control, active texts, cars in a round, hazards at work.
    /// </summary>
    public static string Show()
    {
        var s = new StringBuilder();
        s.AppendLine($"scene: {SceneManager.GetActiveScene().name}");
        var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        s.AppendLine($"selected: {(selected != null ? selected.name : "none")}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            s.AppendLine($"text {PathOf(text.transform)}: {text.text}");
        }
        foreach (var car in UnityEngine.Object.FindObjectsOfType<Car>())
        {
            var counter = car.GetComponent<ScoreCounter>();
            if (counter != null)
            {
                s.AppendLine($"car {car.carID} at {Position(car.transform)} alive={car.isAlive} score={counter.score}");
            }
        }
        foreach (var hazard in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => s_hazards.Contains(r.name)))
        {
            s.AppendLine($"hazard {hazard.name} at {Position(hazard.transform)}");
        }
        return s.ToString();
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static string Position(Transform t)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", t.position.x, t.position.y);
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
