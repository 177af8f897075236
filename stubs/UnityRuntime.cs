// Stand-in for the Unity engine (headless): time, input, settings, assets, scenes, events and logs.
// Nothing is drawn or heard; assets are blank placeholders named by their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Fixed at 0.02 seconds in this stub, unlike Unity, where deltaTime is the measured length
        /// of the previous frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }

        /// <summary>
        /// Read-only and fixed at 0.02 here, whereas Unity lets fixedDeltaTime be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit, for the host.
        /// </summary>
        public static bool quitRequested { get; set; }

        /// <summary>
        /// Unity closes the player, and ignores Quit in the editor; this stub only prints and sets
        /// quitRequested for the host to act on.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[app] quit");
            quitRequested = true;
        }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        JoystickButton0 = 330
    }

    /// <summary>
    /// Values set over the frames (keys here, and the input stand-ins' actions): the value in force
    /// at frame F is the last one set before F, so a change made during frame N (or between frames N
    /// and N + 1) shows from frame N + 1 on, and a press is "down" for that one frame.
    /// </summary>
    internal class FrameValues<TKey>
    {
        private readonly Dictionary<TKey, List<(int frame, float value)>> m_history = new Dictionary<TKey, List<(int, float)>>();

        public void Set(TKey key, float value)
        {
            if (!m_history.ContainsKey(key))
            {
                m_history[key] = new List<(int, float)>();
            }
            var history = m_history[key];
            history.Add((Time.frameCount, value));
            while (history.Count > 2 && history[1].frame < Time.frameCount - 1)
            {
                history.RemoveAt(0);
            }
        }

        public float At(TKey key, int frame)
        {
            return m_history.TryGetValue(key, out var history) ? history.LastOrDefault(x => x.frame < frame).value : 0f;
        }

        public bool Down(TKey key)
        {
            return At(key, Time.frameCount) != 0f && At(key, Time.frameCount - 1) == 0f;
        }

        public bool Up(TKey key)
        {
            return At(key, Time.frameCount) == 0f && At(key, Time.frameCount - 1) != 0f;
        }
    }

    /// <summary>
    /// Keys and mouse buttons that the host sets.
    /// </summary>
    public static class Input
    {
        private const int MouseBase = 323;
        internal static FrameValues<int> s_keys = new FrameValues<int>();

        public static void SetKey(KeyCode key, bool down)
        {
            s_keys.Set((int)key, down ? 1f : 0f);
        }

        public static void SetMouseButton(int button, bool down)
        {
            SetKey((KeyCode)(MouseBase + button), down);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Down((int)key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keys.Up((int)key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown((KeyCode)(MouseBase + button));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored in this stub, so the sprite always covers the whole
        /// texture, where Unity cuts the sprite from that region with that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        internal static readonly Dictionary<(Type, string), Object> s_assets = new Dictionary<(Type, string), Object>();

        /// <summary>
        /// A blank placeholder named by its path, the same object for the same path.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            // Unity returns null when no asset exists at the path; this stub makes a placeholder
            // for any path, so a misspelt path never comes back as null.
            if (!s_assets.TryGetValue((typeof(T), path), out var asset))
            {
                s_assets[(typeof(T), path)] = asset = new T { name = path };
            }
            return (T)asset;
        }
    }

    /// <summary>
    /// Fetches the bytes of a file:// or loopback URL at once; texture reads a PNG's size.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] m_bytes;
        private readonly string m_url;

        public WWW(string url)
        {
            m_url = url;
            var uri = new Uri(url);
            try
            {
                if (uri.IsFile)
                {
                    m_bytes = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    using (var client = new HttpClient())
                    {
                        m_bytes = client.GetByteArrayAsync(uri).Result;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("WWW " + url + ": " + e.Message);
                m_bytes = new byte[0];
            }
        }

        /// <summary>
        /// Unity's WWW downloads in the background and keeps a coroutine waiting until it is done;
        /// here the constructor has already blocked, so waiting ends at once.
        /// </summary>
        public override bool keepWaiting { get { return false; } }

        // The bytes are fetched at once, so nothing is left to release.
        public void Dispose()
        {
        }

        public Texture2D texture
        {
            get
            {
                bool png = m_bytes.Length >= 24 && m_bytes[1] == 'P' && m_bytes[2] == 'N' && m_bytes[3] == 'G';
                var texture = png ? new Texture2D(ReadInt(16), ReadInt(20)) : new Texture2D(8, 8);
                texture.name = m_url;
                return texture;
            }
        }

        private int ReadInt(int at)
        {
            return (m_bytes[at] << 24) | (m_bytes[at + 1] << 16) | (m_bytes[at + 2] << 8) | m_bytes[at + 3];
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame: every object not kept by DontDestroyOnLoad is destroyed
        /// and the scene's builder runs.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.s_asyncLoad = new AsyncOperation { m_sceneName = sceneName };
            return Engine.s_asyncLoad;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.s_activeScene };
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string m_sceneName;

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke()
        {
            m_listeners.ToList().ForEach(x => x());
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            m_listeners.ToList().ForEach(x => x(arg0));
        }
    }
}
