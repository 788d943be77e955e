// Stand-in for the Unity engine's static services: Application, Time, Screen, Debug, Input, PlayerPrefs, and the
// yield instructions of coroutines. Plain: folders instead of a device, a log on stderr.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ARPGMain");

        public static int targetFrameRate { get; set; }
        public static int loadedLevel { get; internal set; }
        /// <summary>A folder; settable so that the start and tests choose it.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }
        /// <summary>The StreamingAssets folder beside the build output; settable.</summary>
        public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Loads the level at the end of this frame.</summary>
        public static void LoadLevel(int index) { Player.RequestLevel(index); }
        public static AsyncOperation LoadLevelAsync(int index) { return Player.RequestLevelAsync(index); }

        /// <summary>No browser here: the url goes to the log.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Input
    {
        /// <summary>Where the last tap was (the start taps objects, not points).</summary>
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; standard error by default.</summary>
        public static TextWriter Out = Console.Error;

        public static void Log(object message) { Out.WriteLine(message); }
        public static void LogWarning(object message) { Out.WriteLine("Warning: " + message); }
        public static void LogError(object message)
        {
            Player.Errors.Add(Convert.ToString(message));
            Out.WriteLine("Error: " + message);
        }
        public static void LogException(Exception exception)
        {
            Player.Errors.Add(exception.ToString());
            Out.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>Kept as a JSON file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                return _values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) ? Convert.ToInt32(v) : defaultValue;
        }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : "";
        }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }

        /// <summary>Forgets what was read, so that a changed persistent folder is read again.</summary>
        public static void Reload() { _values = null; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int level;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
