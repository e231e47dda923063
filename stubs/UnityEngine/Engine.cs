// Stand-in for the Unity engine: time, logging, camera, animator, renderers, sound, application and
// JSON. There is no renderer and no sound device: drawing does nothing and sounds are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }

        /// <summary>
        /// Scales deltaTime and time; 0 stops them.
        /// </summary>
        public static float timeScale { get; set; } = 1;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");

        /// <summary>
        /// A folder for saves; a host can point it elsewhere.
        /// </summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            // Unity's persistentDataPath is read-only; this stub adds a setter, and its getter
            // creates the folder each time it is read.
            set => dataPath = value;
        }

        public static void Quit() => Host.quit = true;
    }

    /// <summary>
    /// Orthographic camera on a fixed 1920 x 1080 screen.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        const int Width = 1920, Height = 1080;

        public float aspect => (float)Width / Height;

        public static Camera main => Array.Find(Object.FindObjectsByType<Camera>(FindObjectsSortMode.None), c => c.enabled && c.CompareTag("MainCamera"));

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 eye = transform.position;
            float height = orthographicSize * 2, width = height * aspect;
            return new Vector3((point.x - eye.x) / width * Width + Width / 2f, (point.y - eye.y) / height * Height + Height / 2f, point.z - eye.z);
        }
    }

    /// <summary>
    /// Each state lasts one second; its normalized time runs on with scaled time.
    /// </summary>
    public class Animator : Behaviour
    {
        string state = "";
        float startTime;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            state = stateName;
            startTime = Time.time - normalizedTime;
        }

        /// <summary>
        /// Unity's animator bools drive the controller's transitions. Here they are only stored and
        /// never read, so the state changes only through Play.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, Time.time - startTime);
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => this.name == name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Debug.Log($"Sound {clip?.name} at {position}");
    }

    /// <summary>
    /// Public and [SerializeField] fields only, objects made without running a constructor, as
    /// Unity's JsonUtility does; System.Text.Json does the work.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } },
        };

        /// <summary>
        /// Unity's JsonUtility writes fields of class type only when that class is marked
        /// [Serializable]. This modifier keeps the serialized fields of any object type, whether
        /// marked or not.
        /// </summary>
        static void SerializedFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Host.IsSerialized(f)) continue;
                    JsonPropertyInfo property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    property.Get = f.GetValue;
                    property.Set = f.SetValue;
                    info.Properties.Add(property);
                }
            }
            if (!info.Type.IsValueType) info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
