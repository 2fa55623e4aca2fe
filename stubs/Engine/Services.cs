// Stand-in for UnityEngine's player services: Application (scenes, the web page's calls),
// Time on the simulated clock, Input fed by the start, Screen, Debug (to stderr), PlayerPrefs
// kept in a file, Resources read from the game's Resources folder, and the yield instructions.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public static class Application
    {
        public static bool isEditor, isWebPlayer;
        public static string absoluteURL = "";
        /// The web page's side: the start answers ExternalCall / ExternalEval / OpenURL.
        public static Action<string, object[]> externalCall = (f, a) => Console.WriteLine("[page] " + f + "(" + string.Join(", ", a) + ")");
        public static Action<string> externalEval = s => Console.WriteLine("[page] eval " + s);
        public static Action<string> openURL = u => Console.WriteLine("[page] open " + u);
        public static Action quit = () => Console.WriteLine("[player] quit");

        public static int loadedLevel { get { return StandIn.Runtime.currentLevel; } }
        public static string loadedLevelName { get { return StandIn.Runtime.SceneName(StandIn.Runtime.currentLevel); } }
        public static int levelCount { get { return StandIn.Runtime.SceneCount; } }
        public static bool isLoadingLevel { get { return StandIn.Runtime.LevelPending; } }
        public static void LoadLevel(int index) { StandIn.Runtime.RequestLevel(index); }
        public static void LoadLevel(string name)
        {
            int i = StandIn.Runtime.SceneIndex(name);
            if (i < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            else StandIn.Runtime.RequestLevel(i);
        }
        public static bool CanStreamedLevelBeLoaded(int index) { return index >= 0 && index < levelCount; }
        public static bool CanStreamedLevelBeLoaded(string name) { return StandIn.Runtime.SceneIndex(name) >= 0; }
        public static float GetStreamProgressForLevel(int index) { return 1f; }
        public static float GetStreamProgressForLevel(string name) { return 1f; }
        public static void ExternalCall(string function, params object[] args) { externalCall(function, args); }
        public static void ExternalEval(string script) { externalEval(script); }
        public static void OpenURL(string url) { openURL(url); }
        public static void Quit() { quit(); }
    }

    public static class Time
    {
        public static float time { get { return StandIn.Runtime.time; } }
        /// <summary>
        /// Gives the simulated clock, the same value as time; Unity's realtimeSinceStartup instead
        /// counts real seconds since startup, unaffected by timeScale.
        /// </summary>
        public static float realtimeSinceStartup { get { return StandIn.Runtime.time; } }
        public static float timeSinceLevelLoad { get { return StandIn.Runtime.time - StandIn.Runtime.levelLoadTime; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime { get { return StandIn.Runtime.FixedStep; } }
        public static int frameCount { get { return StandIn.Runtime.frameCount; } }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }

    /// Input as the start feeds it: mouse in Unity's bottom-left screen coordinates.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Vector3 lastMouse;
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        /// <summary>
        /// The name is parsed as a KeyCode member, ignoring case. An unknown name gives false here,
        /// while Unity throws an ArgumentException. Unity names with a space, such as "left shift",
        /// also give false.
        /// </summary>
        public static bool GetKey(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKey(k); }
        public static bool GetMouseButton(int b) { return mouseHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
        public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }
        /// The mouse axes are the mouse's movement since the last frame, scaled as Unity's defaults.
        public static float GetAxis(string name)
        {
            // Any axis other than the two mouse axes gives 0 in this stub; Unity reads it from the
            // Input Manager's settings and throws for an axis that is not set up.
            return name == "Mouse X" ? (mousePosition.x - lastMouse.x) * 0.1f : name == "Mouse Y" ? (mousePosition.y - lastMouse.y) * 0.1f : 0f;
        }

        public static void SetMouse(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button]) mouseDown[button] = true;
            if (!pressed && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = pressed;
        }
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            if (!pressed && held.Remove(k)) up.Add(k);
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            lastMouse = mousePosition;
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            mouseScrollDelta = Vector2.zero;
        }
        internal static void Reset()
        {
            EndFrame(); held.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields with a fixed 1024 by 768 size; in Unity these are read-only properties
        /// giving the player window's current size.
        /// </summary>
        public static int width = 1024, height = 768;
    }

    public static class Debug
    {
        public static TextWriter output = Console.Error;
        public static void Log(object message) { output.WriteLine(message); }
        public static void LogError(object message) { output.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { output.WriteLine("Exception: " + e); }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the ray as a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// Player preferences, kept in a file (PlayerPrefs.path) between runs.
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string fallback) { string v; return Values.TryGetValue(key, out v) ? v : fallback; }
        /// <summary>
        /// Rewrites the whole file on every set, as DeleteAll does too, whereas Unity keeps changes
        /// in memory until Save is called or the player quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(path, lines);
        }
        /// Forgets what was read, so that the next call reads the file at path again.
        public static void Reload() { values = null; }
    }

    public class TextAsset : Object
    {
        public string text;
        /// <summary>
        /// These bytes are the UTF-8 encoding of the text read from the file. A binary .bytes file
        /// therefore does not come back byte for byte, as Unity gives it.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    /// Resources: TextAssets are the game's files under Resources/ (any extension); art and sound
    /// are blank placeholders named as their files.
    public static class Resources
    {
        public static string root = "Resources";

        static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            bool text = type == typeof(TextAsset) || (type == typeof(Object) && IsText(file));
            if (text) return new TextAsset { name = name, text = File.ReadAllText(file) };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(MovieTexture) || (type == typeof(Object) && Path.GetExtension(file) == ".ogv")) return new MovieTexture { name = name };
            if (type == typeof(Object) || type.IsAssignableFrom(typeof(Texture2D))) return new Texture2D(1, 1) { name = name };
            return null;
        }
        static bool IsText(string file) { string e = Path.GetExtension(file); return e == ".txt" || e == ".xml" || e == "" || e == ".tsv" || e == ".bytes"; }

        static string Find(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name) return f;
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string file = Find(path);
            return file == null ? null : FromFile(file, type);
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object[] LoadAll(string folder) { return LoadAll(folder, typeof(Object)); }
        public static Object[] LoadAll(string folder, Type type)
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine(root, folder);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    Object o = FromFile(f, type);
                    if (o != null) found.Add(o);
                }
            }
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return typed as Object[] ?? found.ToArray();
        }
        public static T[] LoadAll<T>(string folder) where T : Object { return (T[])LoadAll(folder, typeof(T)); }
    }
}
