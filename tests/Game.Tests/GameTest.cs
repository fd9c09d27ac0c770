using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Skill.Framework;

namespace Game.Tests
{
    /// <summary>
    /// Base of every test class: each test (xunit makes one instance per test) starts in a clean
    /// world, as a fresh start of the game on a new device: no objects, a new empty data folder
    /// (PlayerPrefs, saves, logs), and the game's static state cleared. Dispose destroys every
    /// object and deletes the data folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string _DataPath;

        protected GameTest()
        {
            _DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            EngineLoop.DataPath = _DataPath;
            Restart();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            ClearStatics();
            try
            {
                if (Directory.Exists(_DataPath))
                    Directory.Delete(_DataPath, true);
            }
            catch (IOException)
            {
                // A file still open: the folder is in the temporary folder, left to the system.
            }
        }

        /// <summary>
        /// What a new start of the program does: every object destroyed and the game's static state
        /// cleared; the data folder (PlayerPrefs, saves) is kept, so what was saved is read back.
        /// EngineLoop.Reset also sets time (scale 1), input, scenes and handed resources back.
        /// </summary>
        protected static void Restart()
        {
            EngineLoop.Reset();
            ClearStatics();
        }

        /// <summary>
        /// The descendant at that path of child names ("a/b"), or null
        /// </summary>
        protected static Transform FindChild(Transform parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                Transform next = null;
                for (int i = 0; i < parent.childCount && next == null; i++)
                {
                    if (parent.GetChild(i).name == name)
                        next = parent.GetChild(i);
                }
                if (next == null)
                    return null;
                parent = next;
            }
            return parent;
        }

        /// <summary>
        /// Run frames (EngineLoop.FrameTime each) for that many unscaled seconds
        /// </summary>
        protected static void Run(float seconds)
        {
            EngineLoop.Step(seconds);
        }

        /// <summary>
        /// The game's first scene, built by the start exactly as the program builds it
        /// </summary>
        protected static void BuildFirstScene()
        {
            Program.BuildFirstScene();
        }

        /// <summary>
        /// The first scene, then the level of the profile loaded and built as its scene holds it
        /// (see LevelScene). The player appears at once; run frames to let it start.
        /// </summary>
        protected static LevelScene BuildLevel()
        {
            BuildFirstScene();
            return LevelScene.Build();
        }

        /// <summary>
        /// Static state of the game that outlives its objects (in Unity it dies with the process):
        /// flags set by one test must not reach the next.
        /// </summary>
        private static void ClearStatics()
        {
            Global.IsGamePaused = false;
            GameInput.ForceRight = false;
            GameInput.DisableMove = false;
            GameInput.DisableJump = false;
            SelectCharacterItem.DisableSound = false;
            Skill.Framework.UI.AdOffset.IsEnable = false;
            SaveGame.ResetLevelCoins();
            Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Clear();
            Skill.ServerControl.TapsellInterstitialService.ClearAds();
            Skill.ServerControl.TaplighInterstitialService.ClearAds();

            // Private statics: flags with private setters, caches read once from PlayerPrefs or
            // made for the old data folder, and settings plugins (plain classes) that hold their
            // values and their destroyed settings asset.
            SetStatic(typeof(Transition), "TansitionEnable", false);
            SetStatic(typeof(InitializeGame), "GameLoaded", false);
            SetStatic(typeof(GameSettings), "_Instance", null);
            SetStatic(typeof(Skill.Plugins.GameSecrets), "_Instance", null);
            SetStatic(typeof(Skill.ServerControl.BannerSettings), "_Instance", null);
            SetStatic(typeof(Skill.ServerControl.BannerAdManager), "_Initialized", false);
            SetStatic(typeof(Skill.ServerControl.BannerAdManager), "IsBannerEnable", false);
            SetStatic(typeof(Skill.Framework.Logger), "_FileName", null);
            SetStatic(typeof(Skill.Plugins.CloudInterface), "_FreeUserId_Loaded", false);
            SetStatic(typeof(KillerLauncher), "_GlobalIntervalTW", default(TimeWatch));
            SetStatic(typeof(BaseSkyLauncher), "_SharedIntervalTW", default(TimeWatch));
            ((System.Collections.IList)GetStatic(typeof(Skill.Framework.UI.InfoDialog), "_Dialogs")).Clear();
            foreach (FieldInfo field in typeof(PrefsData).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (field.Name.EndsWith("_Loaded") || field.Name == "_IsDirty")
                    field.SetValue(null, false);
            }
        }

        private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private static object GetStatic(Type type, string name)
        {
            return type.GetField(name, AnyStatic).GetValue(null);
        }

        /// <summary>
        /// Set a static field or property (throws when the game renamed it)
        /// </summary>
        private static void SetStatic(Type type, string name, object value)
        {
            FieldInfo field = type.GetField(name, AnyStatic);
            if (field != null)
                field.SetValue(null, value);
            else
                type.GetProperty(name, AnyStatic).SetValue(null, value);
        }
    }
}
