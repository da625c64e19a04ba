// Stand-in for the Unity engine: only the members that the game's scripts call. Objects live in
// StandInPlayer, which runs their lifecycle methods as the Unity player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            StandInPlayer.Destroy(obj);
        }

        /// <summary>
        /// A shallow copy: a new GameObject whose components are member-wise copies of the source's.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.SetActive(source.activeSelf);
            List<Component> copies = source.components.Select(c => (Component)c.MemberwiseClone()).ToList();
            copies.ForEach(c => StandInPlayer.Attach(copy, c));
            if (original is GameObject)
            {
                return (T)(Object)copy;
            }
            return (T)(Object)copies[source.components.IndexOf((Component)(Object)original)];
        }

        /// <summary>
        /// As in Unity, a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a is { destroyed: false } ? a : null, b is { destroyed: false } ? b : null);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            StandInPlayer.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component
        {
            return (T)StandInPlayer.Attach(this, Activator.CreateInstance<T>());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().Where(b => b.enabled).ToList())
            {
                StandInPlayer.Call(behaviour, value ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// Calls the method on every component that has it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component component in components.ToList())
            {
                received |= StandInPlayer.Call(component, methodName);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    if (gameObject.activeSelf)
                    {
                        StandInPlayer.Call(this, value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandInPlayer.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            StandInPlayer.Invoke(this, methodName, time);
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum LogType
    {
        Error,
        Warning,
        Log
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }

        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        static void Write(object message, LogType type)
        {
            Console.WriteLine(type + ": " + message);
            // A null message becomes empty text in this stub, whereas Unity logs "Null".
            Application.RaiseLogMessage(message + "", type);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>
    /// Set by the host; StandInPlayer.Reset puts all but persistentDataPath back to these defaults.
    /// </summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor;
        public static string identifier = "com.standin.game";
        public static string persistentDataPath = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-persistent")).FullName;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessage(string message, LogType type)
        {
            logMessageReceived?.Invoke(message, Environment.StackTrace, type);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            // Next throws ArgumentOutOfRangeException when min is greater than max; Unity's
            // Random.Range never throws.
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Here max is never returned, since NextDouble is below 1; Unity's float Range can
            // return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red
        {
            get { return new Color(1f, 0f, 0f); }
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "")
        {
            // In this stub a key that holds an int throws InvalidCastException; Unity returns
            // defaultValue for a key of another type.
            return values.TryGetValue(key, out object value) ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Here public fields and properties are filled; Unity's JsonUtility fills public and
            // [SerializeField] fields but never properties.
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized
    }

    /// <summary>
    /// Stand-in for Unity Analytics: each call is logged.
    /// </summary>
    public static class Analytics
    {
        static bool limited;

        public static bool limitUserTracking
        {
            get { return limited; }
            set { limited = value; StandInLog.Call("UnityAnalytics.limitUserTracking", value); }
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            StandInLog.Call("UnityAnalytics.SetUserId", userId);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StandInLog.Call("UnityAnalytics.CustomEvent", customEventName, eventData);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            StandInLog.Call("UnityAnalytics.FlushEvents");
            return AnalyticsResult.Ok;
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// Stand-in for TextMeshPro's UI text: it holds the text only.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
