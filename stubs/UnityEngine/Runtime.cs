// Stand-in for the rest of the Unity engine the project calls: Time, Application, Resources, Input,
// Screen, Camera, AudioSource and Debug. There is no renderer or sound device: what would be drawn
// or played is printed.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum SystemLanguage { English, Russian, Belarusian, Ukrainian }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "school-stealth");

        /// <summary>Where saves go, made when first asked for; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            set { dataPath = value; }
        }

        /// <summary>From the system's LANG setting.</summary>
        public static SystemLanguage systemLanguage
        {
            get {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("be")) return SystemLanguage.Belarusian;
                if (lang.StartsWith("uk")) return SystemLanguage.Ukrainian;
                return SystemLanguage.English;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static void Quit() { Engine.quit = true; }

        /// <summary>At the end of the frame the scene is destroyed and the named one built.</summary>
        public static void LoadLevel(string name) { Engine.pendingScene = name; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

        /// <summary>
        /// A prefab the host registered for the path, else a file under Resources/ beside the program
        /// (.json, .xml, .txt as text, .png as a texture), else null.
        /// </summary>
        public static Object Load(string path)
        {
            Func<GameObject> builder;
            if (Engine.prefabs.TryGetValue(path, out builder)) {
                GameObject asset;
                if (!assets.TryGetValue(path, out asset))
                    assets[path] = asset = new GameObject(Path.GetFileName(path), builder);
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".json", ".xml", ".txt" })
                if (File.Exists(file + ext)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
            if (File.Exists(file + ".png")) return new Texture2D { name = Path.GetFileName(path) };
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Load(path);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }
    }

    public enum KeyCode { E = 101, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> reported = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        /// <summary>The device reports a key let go; GetKeyUp is true for the next frame.</summary>
        public static void ReportKeyUp(KeyCode key) { reported.Add(key); }

        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

        internal static void NextFrame()
        {
            released.Clear();
            released.UnionWith(reported);
            reported.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main
        {
            get {
                GameObject tagged = GameObject.FindWithTag("MainCamera");
                return tagged == null ? null : tagged.GetComponent<Camera>();
            }
        }
    }

    public class AudioClip : Object { }

    /// <summary>The speaker: it prints the clip it plays.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Debug.Log(string.Format("sound {0} from {1}", clip == null ? "none" : clip.name, transform.root.name));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
