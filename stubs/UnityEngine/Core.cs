// Stand-in for Unity's core services the scripts call: Time, Debug, Application, Input, Resources,
// TextAsset, Sprite, AudioClip, PlayerPrefs (kept in a JSON file), JsonUtility (through Newtonsoft),
// WaitForSeconds, Coroutine and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }

        /// <summary>
        /// The frame loop's clock; the host runs frames in real time.
        /// </summary>
        public static float realtimeSinceStartup
        {
            // Here this is the summed frame clock, so it stops while frames stop, unlike Unity,
            // where it is real time since the app started.
            get { return time; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        OSXPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Always Android here, while Unity reports the platform the player runs on.
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            // A fixed string here, while Unity returns the build's bundle identifier.
            get { return "com.example.idlegame"; }
        }

        public static void Quit()
        {
            // Only sets a flag for the host here, while Unity closes the running player.
            Engine.QuitRequested = true;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keyDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keyDown.Contains(key);
        }

        /// <summary>
        /// For the host: the key reads as pressed down during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keyDown.Add(key);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Loads from the Resources folder beside the program: a TextAsset from .json or .txt, a Sprite from .png.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (var extension in new[] { ".json", ".txt" })
                {
                    if (File.Exists(file + extension))
                    {
                        return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + extension) } as T;
                    }
                }
            }
            else if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
            {
                return new Sprite { name = Path.GetFileName(path) } as T;
            }
            // Any other type, such as AudioClip, gives null here, while Unity loads the asset of
            // that type.
            return null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>
        /// The file the values were read from; a new start of the app (or another file) reads it again.
        /// </summary>
        static string loadedFrom;

        internal static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft here fills public properties and skips private [SerializeField] fields,
            // while Unity's JsonUtility fills only public and [SerializeField] fields.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
