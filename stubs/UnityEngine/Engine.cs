// Stand-in for the Unity engine (UnityEngine): the player loop that Unity runs, and the step that the host calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int frame;

        // One frame: Start for new scripts, Update for enabled scripts on active objects, coroutines, then the destroys that are due.
        public static void Step(float deltaTime)
        {
            frame++;
            Input.BeginFrame();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var mb in Behaviours())
            {
                if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (var mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
                else if (c.Ready)
                    c.MoveNext();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        // Application.Quit: OnApplicationQuit to every script.
        internal static void Quit()
        {
            foreach (var mb in Behaviours())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, "OnApplicationQuit");
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb)
                        list.Add(mb);
            return list;
        }

        // Awake on first activation, OnEnable at each switch on, OnDisable at each switch off, through the subtree.
        internal static void Refresh(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now != go.seenActive)
            {
                go.seenActive = now;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed)
                        continue;
                    if (now)
                        Activate(mb);
                    else if (mb.awoken && mb.enabled)
                        Call(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.seenActive)
                Call(mb, "OnEnable");
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray())
                    DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.seenActive)
                        Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        // Calls a script's method by name, public or private, as Unity does; an exception is logged and the game goes on.
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var key = mb.GetType().FullName + "." + name + "/" + args.Length;
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = mb.GetType(); type != null && method == null; type = type.BaseType)
                    foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == args.Length)
                            method = m;
                methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Equals deltaTime here, as nothing scales time; in Unity, deltaTime is scaled by
        /// Time.timeScale and this value is not.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only three keys exist here; Unity's KeyCode names every key.
    /// </summary>
    public enum KeyCode { None, Escape, W }

    public static class Input
    {
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releasedNow = new HashSet<KeyCode>();

        // The host releases a key: GetKeyUp answers true during the next step.
        public static void ReleaseKey(KeyCode key) { released.Add(key); }

        public static bool GetKeyUp(KeyCode key) { return releasedNow.Contains(key); }

        internal static void BeginFrame()
        {
            releasedNow.Clear();
            releasedNow.UnionWith(released);
            released.Clear();
        }
    }

    public static class Debug
    {
        // As in a Unity player, the log goes to Player.log; errors are shown too.
        public static void Log(object message)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), message + Environment.NewLine);
        }

        public static void LogError(object message)
        {
            Log(message);
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception) { LogError(exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920, with the safe area the whole screen; in Unity these give the real
        /// display and its safe area.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public enum SystemLanguage { Belarusian, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Ukrainian }

    public static class Application
    {
        // A folder of the game's own: from UNITY_PERSISTENT_DATA_PATH where set (tests and tries use their own), else under the home folder.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".kawaii-clicker");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always English here; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// Only prints the address; Unity opens it in the browser or matching app.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[open] " + url); }

        /// <summary>
        /// Calls OnApplicationQuit and returns, leaving the process running. In Unity, Quit ends
        /// the player, and scripts also get OnDisable and OnDestroy as the scene closes.
        /// </summary>
        public static void Quit() { Engine.Quit(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Holds only int values, kept as key=value lines in a text file in persistentDataPath.
        /// Unity's PlayerPrefs also hold floats and strings, in a store that depends on the
        /// platform.
        /// </summary>
        static Dictionary<string, int> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var parts = line.Split('=');
                            values[parts[0]] = int.Parse(parts[1]);
                        }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The host registers what the scene's assets would be (prefabs).
        public static void Register(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // A text file from Resources/ beside the build, else an asset that the host registered.
        public static Object Load(string path, Type type)
        {
            foreach (var ext in new[] { ".json", ".txt" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file) && type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored; in Unity, adding the script also adds the required component.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is ignored; in Unity it bounds the field's slider in the Inspector.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.UI
{
    // Only so that `using UnityEngine.UI;` compiles: the game uses NGUI instead.
    internal class Graphic { }
}
