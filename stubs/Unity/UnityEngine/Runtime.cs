// Stand-in for UnityEngine's runtime services: Debug, Time, Application, Screen, Input, PlayerPrefs (in memory), Resources, QualitySettings, coroutines and yield instructions, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogError(exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void Break()
        {
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time => (float)clock.Elapsed.TotalSeconds;
        /// <summary>
        /// Always 0 here, whereas Unity gives the seconds since the last frame.
        /// </summary>
        public static float deltaTime => 0f;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        Switch = 32
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to LinuxPlayer, with no editor or mobile flags, whatever machine runs the stub;
        /// Unity reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static string identifier => "com.handelabra.onedeckdungeon";
        public static string productName => "One Deck Dungeon";
        public static string persistentDataPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OneDeckDungeon");
        public static string temporaryCachePath => System.IO.Path.GetTempPath();
        public static string streamingAssetsPath => "StreamingAssets";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        RightShift = 303,
        LeftShift = 304,
        Menu = 319
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// Reads no device: no key, button or touch ever registers and the mouse stays at the origin,
    /// unlike Unity, which polls real input.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and Save does nothing, so they are lost when the
        /// process ends, while Unity writes PlayerPrefs to disk.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void Save()
        {
        }
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    // Nothing is bundled: Load finds no asset.
    public static class Resources
    {
        public static Object Load(string path) => null;
        public static T Load<T>(string path) where T : Object => null;
        public static void UnloadAsset(Object asset)
        {
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class QualitySettings
    {
        public static string[] names => new[] { "Low", "Medium", "High" };
        static int level = 2;

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        // Runs the routine to its end at once (nested routines inline); a routine that never ends stops after a bounded number of steps.
        internal static Coroutine Run(IEnumerator routine)
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            if (routine != null)
            {
                stack.Push(routine);
            }
            int steps = 0;
            while (stack.Count > 0 && steps++ < 100000)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                }
            }
            return new Coroutine();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        /// <summary>
        /// The delay is ignored: Coroutine.Run treats this yield as one step and goes on at once,
        /// where Unity resumes the routine after the scaled seconds pass.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }
}
