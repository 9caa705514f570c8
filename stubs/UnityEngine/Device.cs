// Stand-in for the Unity engine's device parts: Application, Screen, Input, Time, Debug, PlayerPrefs,
// WWW, GUI, audio, Animator, GUI textures and texts, renderers, particles and the camera. Plain
// versions that print what a player would see or hear, so the game runs in a console host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android }
    public enum KeyCode { None, Escape }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.IPhonePlayer;
        public static string streamingAssetsPath { get; set; } = "";
        public static string dataPath { get; set; } = "";
        public static void OpenURL(string url) { Console.WriteLine("[device] opens " + url); }
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLevel(index); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 326;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 acceleration { get; set; }
        public static int accelerationEventCount { get; set; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>Host side: the key goes down (or up) in the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed) { (pressed ? down : up).Add(key); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { EndFrame(); acceleration = new Vector3(0, 0, -1); accelerationEventCount = 1; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("exception: " + exception); }
    }

    /// <summary>Kept in a JSON file, so values survive a restart as on a device.</summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return path; }
            set { path = value; values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>(); }
        }

        static string Get(string key, string type)
        {
            return values.TryGetValue(key, out string v) && v.StartsWith(type) ? v.Substring(2) : null;
        }
        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }
        static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(values)); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key, "f:"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
    }

    /// <summary>Reads a local file at once; a jar:file://...!/assets/X address reads streamingAssetsPath/X.</summary>
    public class WWW
    {
        public WWW(string url)
        {
            int assets = url.IndexOf("!/assets/", StringComparison.Ordinal);
            string file = assets >= 0 ? Path.Combine(Application.streamingAssetsPath, url.Substring(assets + 9))
                : url.StartsWith("file://") ? url.Substring(7) : url;
            text = File.Exists(file) ? File.ReadAllText(file) : "";
            isDone = true;
        }
        public string text { get; private set; }
        public bool isDone { get; private set; }
    }

    public static class GUI
    {
        static string pressed;
        /// <summary>Host side: the labels of the buttons drawn in the last frame.</summary>
        public static List<string> Drawn { get; } = new List<string>();
        /// <summary>Host side: the button with this label is pressed in the next frame.</summary>
        public static void Press(string label) { pressed = label; }
        public static bool Button(Rect position, string text) { Drawn.Add(text); return text == pressed; }
        internal static void BeginFrame() { Drawn.Clear(); }
        internal static void EndFrame() { pressed = null; }
        internal static void Reset() { pressed = null; Drawn.Clear(); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        float timeValue;
        public bool isPlaying { get; private set; }
        public float time { get { return timeValue; } set { timeValue = value; Say("at " + value.ToString("F2", CultureInfo.InvariantCulture) + " s of " + Name(clip)); } }

        void Say(string what) { Console.WriteLine("[audio] " + gameObject.name + ": " + what); }
        static string Name(AudioClip c) { return c ? c.name : "(no clip)"; }
        public void Play() { isPlaying = true; timeValue = 0; Say("plays " + Name(clip)); }
        public void PlayDelayed(float delay) { isPlaying = true; Say("plays " + Name(clip) + " in " + delay.ToString("F2", CultureInfo.InvariantCulture) + " s"); }
        public void Pause() { isPlaying = false; Say("pauses " + Name(clip)); }
        public void Stop() { isPlaying = false; Say("stops " + Name(clip)); }
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { Say("plays once " + Name(c)); }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>One state at a time; its normalized time advances while the animator is enabled.</summary>
    public class Animator : Behaviour
    {
        public float StateLength = 1;
        public string StateName;
        float normalizedTime;

        void Update() { normalizedTime += Time.deltaTime / StateLength; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = normalizedTime }; }
        public void Play(string stateName, int layer, float time)
        {
            StateName = stateName;
            normalizedTime = time;
            Console.WriteLine("[animator] " + gameObject.name + ": " + stateName + " from " + time.ToString("F2", CultureInfo.InvariantCulture));
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public class ParticleSystem : Component
    {
        public float duration = 1;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.on && c.gameObject.tag == "MainCamera"); }
        }

        float TanHalf { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2 - 1) * TanHalf * Aspect, y = (position.y / Screen.height * 2 - 1) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        /// <summary>Host side: where a world point shows on the screen (z is its depth; negative behind the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((d.x / (d.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (d.y / (d.z * TanHalf) + 1) / 2 * Screen.height, d.z);
        }
    }
}
