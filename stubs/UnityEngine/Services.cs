// Engine stand-in (UnityEngine): time, keyboard, screen, settings, downloads and logging, and the
// plain stand-ins for rendering, animation and audio, which keep what is read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>The keyboard: the host sets keys, and each frame's input phase makes them current.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> next = new HashSet<KeyCode>();

        static Input()
        {
            Engine.InputPhase += () => { previous = held; held = new HashSet<KeyCode>(next); };
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                next.Add(key);
            else
                next.Remove(key);
        }

        internal static bool anyKey { get { return held.Count > 0; } }
        internal static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !previous.Contains(key); }
        internal static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && previous.Contains(key); }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static bool fullScreen = true;

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of four sizes is returned here, whatever the display. Unity lists
                // the modes the monitor supports.
                return new[]
                {
                    new Resolution { width = 800, height = 600 },
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    /// <summary>Kept in memory and written to File on every change, when the host names one.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private static string File;

        public static void Load(string file)
        {
            File = file;
            values.Clear();
            if (file != null && System.IO.File.Exists(file))
            {
                foreach (string line in System.IO.File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
        }

        private static void Save()
        {
            if (File == null)
                return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in values)
                lines.Add(kv.Key + "\t" + kv.Value);
            System.IO.File.WriteAllLines(File, lines);
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
        public static void SetFloat(string key, float value) { values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }

        public static int GetInt(string key)
        {
            int i;
            return values.ContainsKey(key) && int.TryParse(values[key], out i) ? i : 0;
        }

        public static float GetFloat(string key)
        {
            float f;
            return values.ContainsKey(key) && float.TryParse(values[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : 0f;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get { return Engine.ActiveScene; } }

        public static void Quit()
        {
            // Writes quit to the output and raises a flag for the host here. Unity's Quit prints
            // nothing and is ignored in the editor.
            Engine.Output.WriteLine("quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Reads file:// addresses and downloads http:// ones in the background; error is set on failure.</summary>
    public class WWW : IDisposable
    {
        private readonly Task<string> download;
        private readonly HttpClient client;

        public WWW(string url)
        {
            if (!url.StartsWith("file://"))
            {
                // Downloads fail after ten seconds here. Unity's WWW has no such timeout.
                client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                download = client.GetStringAsync(url);
            }
            else
            {
                // A local file is read at once.
                try
                {
                    download = Task.FromResult(System.IO.File.ReadAllText(new Uri(url).LocalPath));
                }
                catch (Exception e)
                {
                    download = Task.FromException<string>(e);
                }
            }
        }

        internal bool isDone { get { return download.IsCompleted; } }
        public string text { get { return download.Status == TaskStatus.RanToCompletion ? download.Result : string.Empty; } }

        public string error
        {
            get { return download.IsFaulted ? download.Exception.GetBaseException().Message : null; }
        }

        public void Dispose()
        {
            if (client != null)
                client.Dispose();
        }
    }

    public class AsyncOperation
    {
        internal string sceneName;

        public bool allowSceneActivation = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing. Unity draws the ray in the Scene view while running in the editor.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    /// <summary>Keeps the parameters and the last trigger set on it; a clone keeps its own.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy.Parameters = new Dictionary<string, object>(Parameters);
            return copy;
        }

        /// <summary>
        /// The trigger stays true until something overwrites it. In Unity, a trigger is reset once
        /// a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { Parameters[name] = true; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public void SetBool(string name, bool value) { Parameters[name] = value; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// Always returns true and stores nothing here, so a value set cannot be read back. Unity
        /// returns false when no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Plain stand-in for the analytics service: prints each event and its values.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string name, IDictionary<string, object> data)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> kv in data)
                parts.Add(kv.Key + "=" + kv.Value);
            Engine.Output.WriteLine("analytics: " + name + " " + string.Join(", ", parts));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>LoadScene switches at the end of the frame; an async load switches once allowed.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string name) { Engine.RequestScene(name); }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { sceneName = name };
            Engine.loads.Add(op);
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }
}
