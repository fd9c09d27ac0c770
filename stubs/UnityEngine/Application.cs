// Stand-in for the Unity engine: Application, Debug, SystemInfo, Handheld and ScreenCapture. Plain behaviour, no rendering and no physics.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always false: the game's licence check stays in force.
        /// </summary>
        public static bool genuine { get { return false; } }

        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// A fixed string here; Unity returns the application identifier set in the player
        /// settings.
        /// </summary>
        public static string identifier { get { return "com.Company.ProductName"; } }

        /// <summary>
        /// EngineLoop.DataPath (created when asked for).
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineLoop.DataPath);
                return EngineLoop.DataPath;
            }
        }

        /// <summary>
        /// Recorded in EngineLoop.OpenedUrls; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { EngineLoop.OpenedUrls.Add(url); }

        /// <summary>
        /// Recorded in EngineLoop.QuitCalled; the program goes on.
        /// </summary>
        public static void Quit() { EngineLoop.QuitCalled = true; }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            TextWriter writer = type == LogType.Log ? Console.Out : Console.Error;
            writer.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
                return;
            try
            {
                handlers(condition, stackTrace != null ? stackTrace : string.Empty, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a logMessageReceived handler: " + e);
            }
        }

        internal static void ClearEvents() { logMessageReceived = null; }
    }

    public static partial class Debug
    {
        /// <summary>
        /// Always false here; Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Application.Log(Text(message), string.Empty, LogType.Log); }

        public static void LogWarning(object message) { Application.Log(Text(message), string.Empty, LogType.Warning); }

        public static void LogError(object message) { Application.Log(Text(message), string.Empty, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static partial class SystemInfo
    {
        private static string _DeviceId;
        private static string _DeviceIdPath;

        /// <summary>
        /// A stable id, kept in a file of the data folder.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (_DeviceId == null || _DeviceIdPath != path)
                {
                    _DeviceIdPath = path;
                    _DeviceId = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
                    if (_DeviceId.Length == 0)
                    {
                        // The id is a random GUID kept in a device-id file of the data folder, so
                        // a data folder without that file gives a new id; Unity takes the id from
                        // the device or platform instead.
                        _DeviceId = Guid.NewGuid().ToString("N");
                        File.WriteAllText(path, _DeviceId);
                    }
                }
                return _DeviceId;
            }
        }

        /// <summary>
        /// A fixed string here; Unity reports the model of the device.
        /// </summary>
        public static string deviceModel { get { return "Stand-in"; } }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static partial class Handheld
    {
        /// <summary>
        /// Recorded in EngineLoop.PlayedMovies; returns at once, as after the movie.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor = default(Color),
            FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.Full,
            FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
        {
            EngineLoop.PlayedMovies.Add(path);
            return true;
        }
    }

    public static partial class ScreenCapture
    {
        /// <summary>
        /// Nothing is rendered, so no file is written.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
