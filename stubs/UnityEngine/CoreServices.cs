// Stands in for the Unity engine core's services: Time, PlayerPrefs, Input (touch and mouse fed by the host),
// Screen, Application, Debug, LayerMask, GUI/GUILayout (host-pressed buttons), Gizmos (inert), UnityEngine.Events and UnityEngine.EventSystems.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static float delta;
        internal static bool inFixed;

        // Inside FixedUpdate deltaTime is fixedDeltaTime, as in the engine.
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime { get; internal set; }
        static float fixedStep = 0.02f;
        // The engine takes no fixed step under 0.0001 s.
        public static float fixedDeltaTime { get => fixedStep; set => fixedStep = Math.Max(0.0001f, value); }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;

        internal static void Reset()
        {
            delta = unscaledDeltaTime = time = 0;
            inFixed = false;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1;
        }
    }

    // In memory; loaded from Path at first use, written there by Save (and Engine.Quit).
    // File: one "type<TAB>key<TAB>value" line per key, type i/f/s, with \\ \t \n \r escaped.
    public static class PlayerPrefs
    {
        public static string Path;
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        static bool loaded;

        static Dictionary<string, object> Data
        {
            get
            {
                if (loaded) return data;
                loaded = true;
                if (Path == null || !File.Exists(Path)) return data;
                foreach (var line in File.ReadAllLines(Path))
                {
                    var p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[1]), v = Unescape(p[2]);
                    data[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;

        public static void Save()
        {
            if (Path == null) return;
            File.WriteAllLines(Path, Data.Select(e => (e.Value is int ? "i" : e.Value is float ? "f" : "s") + "\t" + Escape(e.Key) + "\t"
                + Escape(Convert.ToString(e.Value, CultureInfo.InvariantCulture))));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                if (s[i] != '\\' || i + 1 == s.Length) b.Append(s[i]);
                else { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
            return b.ToString();
        }

        internal static void Reset()
        {
            data.Clear();
            Path = null;
            loaded = false;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, J = 106, K = 107, L = 108, T = 116, U = 117 }

    // One finger (fingerId 0) from the host: Began on its first frame, then Stationary (Moved when the host
    // moves it with another HostTouchDown), Ended the frame after HostTouchUp, then gone. Phases advance at the
    // start of each Engine.Step. Mouse button 0 always mirrors that finger (simulateMouseWithTouches is only kept),
    // and mousePosition follows it. Keys and axes read as untouched.
    public static class Input
    {
        static bool pressed, released, touching;
        static Touch touch;
        static Vector2 hostPosition;
        static Vector3 mouse;

        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => touching ? 1 : 0;
        public static Touch[] touches => touching ? new[] { touch } : new Touch[0];
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && touching && touch.phase != TouchPhase.Ended;
        public static bool GetMouseButtonDown(int button) => button == 0 && touching && touch.phase == TouchPhase.Began;
        public static float GetAxis(string axisName) => 0;
        public static float GetAxisRaw(string axisName) => 0;
        public static bool GetKeyDown(KeyCode key) => false;

        public static void HostTouchDown(Vector2 position)
        {
            hostPosition = position;
            if (!touching || released || touch.phase == TouchPhase.Ended) pressed = true;
        }

        public static void HostTouchUp() => released = pressed || touching && touch.phase != TouchPhase.Ended;

        internal static void Advance()
        {
            if (touching && touch.phase == TouchPhase.Ended) touching = false;
            else if (touching && released) { released = false; touch.phase = TouchPhase.Ended; touch.deltaPosition = Vector2.zero; }
            else if (touching)
            {
                touch.deltaPosition = hostPosition - touch.position;
                touch.position = hostPosition;
                touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            if (!touching && pressed)
            {
                pressed = false;
                touching = true;
                touch = new Touch { position = hostPosition, phase = TouchPhase.Began };
            }
            if (touching) mouse = touch.position;
        }

        internal static void Reset()
        {
            pressed = released = touching = false;
            touch = default;
            hostPosition = Vector2.zero;
            mouse = Vector3.zero;
            simulateMouseWithTouches = true;
        }
    }

    // The host may set the size (default 1080 x 1920).
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Engine.Record("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Record("Log: " + message);
        public static void LogWarning(object message) => Engine.Record("Warning: " + message);
        public static void LogError(object message) => Engine.Record("Error: " + message);
    }

    // The built-in layers; any other name gets the next free user layer (from 8) on first use.
    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        static readonly List<string> names = new List<string>(builtIn);

        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            names.Add(layerName);
            return names.Count - 1;
        }

        internal static void Reset()
        {
            names.Clear();
            names.AddRange(builtIn);
        }
    }

    // Immediate-mode GUI: nothing is drawn; a button answers true once for the label the host pressed.
    public static class GUI
    {
        /// <summary>Host setting: the label of the button the host pressed, null for none (reset with the engine).</summary>
        public static string HostPressedLabel;

        public static bool Button(Rect position, string text) => Pressed(text);

        internal static bool Pressed(string text)
        {
            if (text != HostPressedLabel) return false;
            HostPressedLabel = null;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) => GUI.Pressed(text);
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    // current is the first enabled EventSystem; the pointer is over UI only when the host says so.
    public class EventSystem : UIBehaviour
    {
        public static bool HostPointerOverUI;
        public static EventSystem current => Object.FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabledAndActive);
        public bool IsPointerOverGameObject(int pointerId) => HostPointerOverUI;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

// Only imported by the scripts; a namespace needs a type to exist in an assembly.
namespace UnityEngine.Serialization { internal static class Placeholder { } }

namespace UnityEngine.Video { internal static class Placeholder { } }
