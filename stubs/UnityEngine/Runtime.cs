// Stand-in for Unity's Debug, Application, Time, Input and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, with warnings and errors marked only by a prefix; Unity
        /// sends them to its log with a severity level and a stack trace.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    public static class Application
    {
        public const string DataPathVariable = "VOXEL_GAME_DATA";

        public static int targetFrameRate = -1;
        /// <summary>
        /// Always false here; in Unity this is true when the game runs inside the Editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>
        /// The player's data folder beside the program, or the folder the environment variable names.
        /// </summary>
        public static string dataPath
        {
            get
            {
                var overridden = Environment.GetEnvironmentVariable(DataPathVariable);
                if (!string.IsNullOrEmpty(overridden)) return overridden;
                var name = Path.GetFileNameWithoutExtension(Environment.ProcessPath ?? "Game");
                return Path.Combine(AppContext.BaseDirectory, name + "_Data");
            }
        }

        public static void Quit() => Engine.Quit();
    }

    public static class Time
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>
        /// A fixed 1/60 s per frame, and time is frame count times that, so game timing does not
        /// depend on real time; Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime => FrameTime;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time = frameCount * FrameTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Plus = 43, Comma = 44, Minus = 45, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, PageUp = 280, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl,
    }

    /// <summary>Keyboard and mouse state, fed by the host each frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _lastKeys = new HashSet<KeyCode>();
        private static readonly bool[] _buttons = new bool[3], _lastButtons = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) _keys.Add(key); else _keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down) => _buttons[button] = down;

        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key) && !_lastKeys.Contains(key);
        public static bool GetMouseButton(int button) => _buttons[button];
        public static bool GetMouseButtonDown(int button) => _buttons[button] && !_lastButtons[button];
        public static bool GetMouseButtonUp(int button) => !_buttons[button] && _lastButtons[button];

        internal static void EndFrame()
        {
            _lastKeys.Clear();
            _lastKeys.UnionWith(_keys);
            Array.Copy(_buttons, _lastButtons, 3);
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            _keys.Clear();
            _lastKeys.Clear();
            Array.Clear(_buttons);
            Array.Clear(_lastButtons);
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }

    /// <summary>
    /// Unity's JSON rules (public and [SerializeField] fields only, no properties), handed on to
    /// Newtonsoft.Json.
    /// </summary>
    public static class JsonUtility
    {
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(Cloner.IsSerialized));
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        /// <summary>
        /// Newtonsoft also accepts dictionaries and top-level arrays, which Unity's JsonUtility
        /// does not serialize.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, _settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, _settings);
    }
}
