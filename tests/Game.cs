/*
 * Base for the xUnit test classes: each test calls Boot, which puts the game's static selections
 * back to their start values, drops the GameApp instance, sends Console output into a buffer and
 * starts the host; later steps drive the host with text commands through Run and read scene
 * objects through the static helpers. Dispose puts the real console back and fails the test if the
 * buffered log holds "[exception]". Tests run one at a time, because they share the console, the
 * statics and the active scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Fensanex.ThirdSDKOrientedMiddleware;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, with the game's statics at their defaults, and keeps what it prints.
public abstract class Game : IDisposable
{
    /// <summary>
    /// Short names, so expected map and car lists can be written as arrays such as { A, N, N, N }.
    /// </summary>
    protected const ShopItemState A = ShopItemState.Avaliable, N = ShopItemState.None;
    /// <summary>
    /// The real console writer, kept so Dispose can restore it.
    /// </summary>
    readonly TextWriter m_console = Console.Out;
    readonly StringWriter m_log = new StringWriter();

    protected string Log => m_log.ToString();
    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static GameState State => GameApp.GetInstance().GetGameState();
    protected static MenuScene Menu => All<MenuScene>()[0];
    protected static GameFlowManager Flow => GameFlowManager.instance;
    protected static Car[] Cars => All<Car>();
    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    /// <summary>
    /// Matches on the renderer's object name, not on its sprite.
    /// </summary>
    protected static bool Shows(string sprite) => All<SpriteRenderer>().Any(r => r.name == sprite);
    /// <summary>
    /// Casts the transform to RectTransform, so it throws for a component without one.
    /// </summary>
    protected static Vector2 At(Component c) => ((RectTransform)c.transform).anchoredPosition;
    protected static ScoreCounter Sc(Component c) => c.GetComponent<ScoreCounter>();
    protected static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
    /// <summary>
    /// Counts log lines where words is followed by a space or by the line end; the space added to
    /// each trimmed line covers the end case, so "Remote_Menu" matches "... Remote_Menu" but not
    /// "... Remote_MenuX".
    /// </summary>
    protected int Lines(string words) => Log.Split('\n').Count(l => (l.TrimEnd() + " ").Contains(words + " "));

    protected void Boot(bool remote = false)
    {
        // These statics outlive a test, so a previous test's car and map choices would carry over
        // without this reset.
        GameFlowManager.appearance1P = CarAppearances.Red;
        GameFlowManager.appearance2P = default;
        ChooseCarPanel.index1P = 0;
        ChooseCarPanel.index2P = -1;
        GameLoader.nextScene = null;
        NewApp();
        // Everything the host prints from its boot on lands in m_log, where Log and Lines read it.
        Console.SetOut(m_log);
        Host.Boot(remote);
    }

    // Once the menu is open, starts the game again on this device: a new GameState, the Preloader again.
    protected static void Reboot()
    {
        // Lets 0.1 of engine time pass before the GameApp instance is dropped.
        Engine.Run(0.1f);
        NewApp();
        SceneManager.LoadScene("Preloader");
        Engine.Step();
    }

    /// <summary>
    /// Finds the one non-public static field of type GameApp by reflection and sets it to null, so
    /// the next GetInstance builds a new one; Single throws if there is not exactly one such field.
    /// </summary>
    static void NewApp() => typeof(GameApp).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Single(f => f.FieldType == typeof(GameApp)).SetValue(null, null);

    protected static void Run(params string[] lines) => Array.ForEach(lines, Host.Execute);

    /// <summary>
    /// Adds the "DODGEM_" prefix, so callers pass "MAP_ICELAND" or "CARS", and answers the request
    /// with true; the tests show this unlocks the item.
    /// </summary>
    protected static void Pay(string product) => TSOM.Instance.AnswerPay(new PayParams { productId = "DODGEM_" + product }, true);

    protected static void ToMaps() => Run("wait 0.5", "key 10", "wait 0.5");

    /// <summary>
    /// Each step ends with a 0.5 wait, which gives the panel slide time to finish before the next
    /// command.
    /// </summary>
    protected static void ToCars(string map = "Park")
    {
        ToMaps();
        Run("select " + map, "submit", "wait 0.5");
    }

    // Through the menu into the round: after it, the map is open and its countdown has begun.
    protected static void Play(string map = "Park", params string[] carInput)
    {
        ToCars(map);
        // carInput lets a caller move car cursors before the final submit; the 4.2 wait covers
        // loading, as the loading test shows the scene changes between 3.9 and 4.1 after submit.
        Run(carInput);
        Run("submit", "wait 4.2");
    }

    public void Dispose()
    {
        Console.SetOut(m_console);
        // Runs after the console is restored, so a failure is reported on the real console.
        Assert.DoesNotContain("[exception]", Log);
    }
}
