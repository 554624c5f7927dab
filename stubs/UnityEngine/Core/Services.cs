// Stand-in for Unity's services (UnityEngine.Debug, Application, Screen, PlayerPrefs, Resources): log to stdout, prefs in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The stackTrace argument is never written; Unity records a stack trace with each log
        /// entry.
        /// </summary>
        private static void Write(LogType type, string message, string stackTrace = "")
        {
            lock (_lock)
            {
                Console.Out.WriteLine($"[{type}] {message}");
                Console.Out.Flush();
            }
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");

        /// <summary>
        /// The context object is dropped in this stub; Unity uses it to link the console entry to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);

        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString() ?? "Null", exception?.StackTrace ?? "");

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void LogAssertion(object message) => Write(LogType.Assert, message?.ToString() ?? "Null");

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogAssertion("Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                LogAssertion(message);
            }
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string absoluteURL => "";

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoopDriver.QuitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// A fixed list of two modes, unlike Unity, which reports the display's real modes.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = false;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;

        private static string FilePath =>
            Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is { Length: > 0 } path ? path : Path.Combine(Path.GetTempPath(), "playerprefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values is null)
                {
                    _values = new Dictionary<string, JsonElement>();
                    try
                    {
                        if (File.Exists(FilePath))
                        {
                            _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? _values;
                        }
                    }
                    catch (Exception e) when (e is IOException || e is JsonException)
                    {
                        Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
                    }
                }
                return _values;
            }
        }

        internal static void ResetCache() => _values = null;

        private static void Set<T>(string key, T value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Each set writes the file at once; Unity writes PlayerPrefs to disk only on Save or
            // on quit.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
            catch (IOException e)
            {
                Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message);
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(GameObject));

        /// <summary>
        /// Any path yields a placeholder of the requested type, named after the last path segment;
        /// Unity returns null when nothing exists at the path. The one-argument overload asks for a
        /// GameObject, where Unity loads whatever asset type is there.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Serialization.SerializedFill.Placeholder(systemTypeInstance);
            if (asset is not null)
            {
                asset.name = Path.GetFileName(path);
            }
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        /// <summary>
        /// The request is complete before it is returned, where Unity finishes loading on a later
        /// frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        /// <summary>
        /// Unloads nothing and completes at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
