/*
 * Game-specific global settings: defines the names of the six input actions, their default
 * keyboard and gamepad keys, default volumes and language, and stores the chosen controller type
 * in the generic ExtraInt1 slot. Settings are loaded from and saved to PlayerPrefs. It also offers
 * typed access to the singleton, the application's genuine flag, an integer game version parsed
 * from the Logger component, and the profile's reset flag.
 */
using UnityEngine;
using Skill.Framework;
using static Skill.Framework.Localization;
using Skill.Framework.Managers;

public class GlobalSettings : Global
{
    /// <summary>
    /// These names are the lookup keys for GetKey and ChangeGamepadKey and the Name of each default
    /// map.
    /// </summary>
    public static class KeyMaps
    {
        public static string Fire = "Fire";
        public static string Run = "Run";
        public static string Jump = "Jump";
        public static string Pause = "Pause";
        public static string Mushroom = "Mushroom";
        public static string CheckPoint = "CheckPoint";
    }


    public GameObject[] Replace1Up;

    private class MySettings : Settings
    {
        public override void SetDefaultAudioSettings()
        {
            base.SetDefaultAudioSettings();

            this.MasterVolume = 1;
            this.MusicVolume = 1;
            this.FxVolume = 1;
            this.VoiceVolume = 1;
            this.CinematicVolume = 1;
        }

        public override void SetDefaultInputSettings()
        {
            base.SetDefaultInputSettings();

            this.Language = Skill.Framework.Localization.Language.Persian;
            this.Vibration = false;
            // ExtraInt1 holds the controller type, so its default is the ControllerType whose
            // value is 0.
            this.ExtraInt1 = 0;
        }

        /// <summary>
        /// Each action gets a keyboard key and a Joystick1 button; GPadConfig later rewrites only
        /// the gamepad key.
        /// </summary>
        protected override KeyMap[] CreateInputKeys()
        {
            return new KeyMap[]
            {
                new KeyMap()
                {
                    Name = KeyMaps.Fire,
                    PrimaryKey = KeyCode.LeftControl,
                    GamepadKey = KeyCode.Joystick1Button3
                },

                new KeyMap()
                {
                    Name = KeyMaps.Run,
                    PrimaryKey = KeyCode.LeftShift,
                    GamepadKey = KeyCode.Joystick1Button5
                },

                new KeyMap()
                {
                    Name = KeyMaps.Jump,
                    PrimaryKey = KeyCode.Space,
                    GamepadKey = KeyCode.Joystick1Button0
                },

                new KeyMap()
                {
                    Name = KeyMaps.Pause,
                    PrimaryKey = KeyCode.P,
                    GamepadKey = KeyCode.Joystick1Button11
                },

                new KeyMap()
                {
                    Name = KeyMaps.Mushroom,
                    PrimaryKey = KeyCode.M,
                    GamepadKey = KeyCode.Joystick1Button13
                },

                new KeyMap()
                {
                    Name = KeyMaps.CheckPoint,
                    PrimaryKey = KeyCode.C,
                    GamepadKey = KeyCode.Joystick1Button14
                },
            };
        }
    }

    public static GlobalSettings MyInstance
    {
        get
        {
            // A plain cast: if Instance is some other Global this throws InvalidCastException, and
            // a null Instance gives null.
            return (GlobalSettings)Instance;
        }
    }


    public ControllerType Controller
    {
        get
        {
            return (ControllerType)Settings.ExtraInt1;
        }
        set
        {
            // After storing the value, the active pad, if any, is told to refresh through
            // UpdatePad.
            Settings.ExtraInt1 = (int)value;

            if (GamePad.Instance != null)
            {
                GamePad.Instance.UpdatePad();
            }
        }
    }





    protected override void LoadSettings()
    {
        LoadSettingsFromPlayerPrefs(null);
    }

    public void SaveSettings()
    {
        SaveSettingsToPlayerPrefs(null);
    }

    protected override Settings CreateSettings()
    {
        return new MySettings();
    }


    public static bool Gen
    {
        get
        {
            return Application.genuine;
        }
    }



    private int _GameVersion;

    public int GameVersion
    {
        get
        {
            // 0 means not yet read, so a missing Logger or a version that does not parse is
            // retried on each access. Example: AppVersion "12" gives 12; "1.2" fails to parse and
            // stays 0.
            if (_GameVersion == 0)
            {
                Skill.Framework.Logger logger = GetComponent<Skill.Framework.Logger>();

                if (logger != null)
                {
                    int.TryParse(logger.AppVersion, out _GameVersion);
                }
            }
            return _GameVersion;
        }
    }


    public static bool ResetGame
    {
        get
        {
            return SaveGame.MyInstance.Profile.GameReset;
        }
    }


}
