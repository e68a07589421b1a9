// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System;
using System.Globalization;
using System.IO;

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

    public enum SystemLanguage
    {
        Arabic,
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Turkish
    }

    // Log lines go to standard output and to Application.logMessageReceived.
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, ToText(message), "");
        }

        /// <summary>
        /// The context object is ignored in this stub, while Unity uses it to point the editor
        /// console at that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, ToText(message), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), "");
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, ToText(message), "");
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, ToText(message), Environment.StackTrace);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// All three DrawLine overloads do nothing in this stub, while Unity draws the line in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static void Write(LogType type, string condition, string stackTrace)
        {
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(condition);
                    break;
                case LogType.Warning:
                    Console.WriteLine("Warning: " + condition);
                    break;
                default:
                    Console.WriteLine(type + ": " + condition);
                    break;
            }
            Application.LogCallback handler = Application.s_logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_logMessageReceived;

        public static event LogCallback logMessageReceived
        {
            add { s_logMessageReceived += value; }
            remove { s_logMessageReceived -= value; }
        }

        // A setting: GAME_DATA_PATH, else "userdata" in the current directory.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            // The folder is taken from the current directory in this stub, while Unity builds it
            // from the player's data folder.
            get { return Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets"); }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // The machine's UI language, by the engine's name; any other is English.
                CultureInfo culture = CultureInfo.CurrentUICulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "ar": return SystemLanguage.Arabic;
                    case "zh":
                        bool traditional = culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") || culture.Name.EndsWith("MO");
                        return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "tr": return SystemLanguage.Turkish;
                    default: return SystemLanguage.English;
                }
            }
        }

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            // The address is only printed in this stub, while Unity hands it to the system to
            // open.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only a flag is set in this stub, so the current frame runs to its end and
            // EngineLoop.Run stops before the next one, while Unity closes the player.
            EngineLoop.QuitRequested = true;
        }
    }
}
