// Stand-in for the Unity engine: EngineLoop, the host's part that real Unity keeps inside (frames, input, physics events, assets, records). Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// What the host (the start, a test) does in place of the Unity player: runs frames, delivers
    /// input and physics events, holds assets, and shows what the game asked of the device.
    /// </summary>
    public static partial class EngineLoop
    {
        private static string _DataPath = DefaultDataPath();

        /// <summary>
        /// Unscaled seconds of one frame (default 1/60).
        /// </summary>
        public static float FrameTime { get; set; } = 1f / 60f;

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Frame()
        {
            Engine.RunFrame(FrameTime);
        }

        /// <summary>
        /// Runs frames of FrameTime until that many unscaled seconds have passed.
        /// </summary>
        public static void Step(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>
        /// Destroys every object at once, and clears scenes (and BuildScenes), time, input, resource
        /// overrides and loaded assets, web requests, the records below and the engine's static events;
        /// PlayerPrefs are read again from the file. FrameTime and DataPath are kept.
        /// </summary>
        public static void Reset()
        {
            Engine.DestroyAll();
            Time.Clear();
            Input.Clear();
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            BuildScenes.Clear();
            WWW.Clear();
            Physics.Clear();
            Screen.Clear();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            OpenedUrls.Clear();
            PlayedMovies.Clear();
            QuitCalled = false;
            Application.ClearEvents();
            Engine._Exceptions.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// The folder of Application.persistentDataPath (PlayerPrefs file, device id, saves).
        /// </summary>
        public static string DataPath
        {
            get { return _DataPath; }
            set
            {
                _DataPath = value;
                PlayerPrefs.Unload();
            }
        }

        private static string DefaultDataPath()
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(local))
                local = Path.GetTempPath();
            return Path.Combine(local, "Game");
        }

        #region Input, as the operating system delivers it (seen by Input from the next frame)

        public static void Press(KeyCode key) { Input.Queue(key, true); }

        public static void Release(KeyCode key) { Input.Queue(key, false); }

        public static void SetAxis(string axisName, float value) { Input._Axes[axisName] = value; }

        /// <summary>
        /// The touches of the next frame; Began becomes Stationary after one frame, Ended and Canceled touches go.
        /// </summary>
        public static void SetTouches(params Touch[] touches) { Input.QueueTouches(touches); }

        public static Vector3 MousePosition
        {
            get { return Input._MousePosition; }
            set { Input._MousePosition = value; }
        }

        public static void SetMouseButton(int button, bool down) { Input.Queue(KeyCode.Mouse0 + button, down); }

        #endregion

        #region Physics events, which the stand-in never raises on its own

        /// <summary>
        /// Delivers OnCollisionEnter/Stay/Exit(Collision) to every script of the receiver that has it.
        /// </summary>
        public static void SendCollision(GameObject receiver, string message, Collider other, Vector3 point, Vector3 normal)
        {
            Collision collision = new Collision(other, new[] { new ContactPoint(point, normal, other) });
            Engine.SendToAll(receiver, message, collision);
        }

        /// <summary>
        /// Delivers OnTriggerEnter/Stay/Exit(Collider) to every script of the receiver that has it.
        /// </summary>
        public static void SendTrigger(GameObject receiver, string message, Collider other)
        {
            Engine.SendToAll(receiver, message, other);
        }

        #endregion

        #region Assets, scenes and records

        /// <summary>
        /// The asset Resources.Load answers for that path. A GameObject handed here becomes a prefab asset (out of the scene).
        /// </summary>
        public static void SetResource(string path, Object asset) { Resources.SetOverride(path, asset); }

        /// <summary>
        /// Scene names in build order (their index is the build index); a loaded name not in it is appended.
        /// </summary>
        public static List<string> BuildScenes { get; } = new List<string>();

        /// <summary>
        /// URLs passed to Application.OpenURL.
        /// </summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>
        /// Whether Application.Quit was called.
        /// </summary>
        public static bool QuitCalled { get; internal set; }

        /// <summary>
        /// Paths passed to Handheld.PlayFullScreenMovie.
        /// </summary>
        public static List<string> PlayedMovies { get; } = new List<string>();

        /// <summary>
        /// Exceptions thrown by game code the engine called (messages, coroutines); each was also logged.
        /// </summary>
        public static IReadOnlyList<Exception> Exceptions { get { return Engine._Exceptions; } }

        #endregion
    }
}
