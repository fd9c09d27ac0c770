/*
 * Checks that settings and the language choice survive a restart. Each test builds the first scene
 * and runs it briefly, then changes or inspects values through Settings, GlobalSettings and
 * Localization; where persistence matters it calls Restart and builds the scene again. Values
 * written to PlayerPrefs before BuildFirstScene seed the saved state, and a dictionary registered
 * as a resource beforehand is what GetText answers from. Persian is the language selected when no
 * language is saved.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using SettingsManager = Skill.Plugins.SettingsManager;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 2: settings in PlayerPrefs through GlobalSettings, encrypted GameSettings values and
    /// Localization, as the first scene joins them.
    /// </summary>
    public class SettingsTests : GameTest
    {
        [Fact]
        public void SettingsSavedByGlobalSettingsAreReadBackAfterARestart()
        {
            BuildFirstScene();
            Run(0.1f);
            Settings settings = Global.Instance.Settings;
            settings.MusicVolume = 0.25f;
            settings.Vibration = true;
            settings.ChangeGamepadKey(GlobalSettings.KeyMaps.Jump, KeyCode.Joystick1Button2, true);
            GlobalSettings.MyInstance.Controller = ControllerType.GamePad;
            // Saved explicitly before Restart so the values are in PlayerPrefs when the rebuilt
            // scene reads them.
            GlobalSettings.MyInstance.SaveSettings();

            Restart();
            BuildFirstScene();
            Run(0.1f);

            Settings read = Global.Instance.Settings;
            // A different instance proves the values below were read back from storage and not
            // kept in memory.
            Assert.NotSame(settings, read);
            Assert.Equal(0.25f, read.MusicVolume);
            Assert.True(read.Vibration);
            Assert.Equal(KeyCode.Joystick1Button2, read.GetKey(GlobalSettings.KeyMaps.Jump).GamepadKey);
            Assert.Equal(ControllerType.GamePad, GlobalSettings.MyInstance.Controller);
        }

        [Fact]
        public void LanguageChosenInTheOptionsIsSelectedAgainAfterARestart()
        {
            BuildFirstScene();
            Run(0.1f);
            // With nothing saved, the first run selects Persian.
            Assert.Equal(Localization.Language.Persian, Localization.SelectedLanguage);
            GameObject option = new GameObject("Language");
            option.transform.SetParent(SharedMenu.Instance.Settings.transform);
            LanguageOptionBox box = option.AddComponent<LanguageOptionBox>();
            GameMainMenu.Instance.ShowPage(SharedMenu.Instance.Settings);
            Run(0.1f);

            // One step from Persian reaches English.
            box.Next();

            Assert.Equal(Localization.Language.English, Localization.SelectedLanguage);
            Restart();
            BuildFirstScene();
            Run(0.1f);
            Assert.Equal(Localization.Language.English, Localization.SelectedLanguage);
            // English is left to right, so the right-to-left flag must be cleared after the
            // restart too.
            Assert.False(Localization.IsRightToLeft);
        }

        [Fact]
        public void GetTextAnswersFromTheLoadedDictionaryOfTheSelectedLanguage()
        {
            Dictionary persian = ScriptableObject.CreateInstance<Dictionary>();
            persian.Keys = new Dictionary.TextKey[] { new Dictionary.TextKey() { Key = "Coins", Value = "سکه" } };
            EngineLoop.SetResource("Localization/Persian", persian);

            BuildFirstScene();
            Run(0.1f);

            Assert.Equal("سکه", Localization.GetText("Coins"));
        }

        [Fact]
        public void GetTextAnswersAKeyWithNoEntryAsItIs()
        {
            BuildFirstScene();
            Run(0.1f);

            // With no dictionary entry, the key itself is returned unchanged.
            Assert.Equal("Coins", Localization.GetText("Coins"));
        }

        [Fact]
        public void SavedLanguageTheSceneDoesNotOfferFallsBackToTheSavedSelection()
        {
            // French is saved as the language, but the scene does not offer it; the selection
            // falls back to Persian without throwing.
            PlayerPrefs.SetString(Global.DefaultSettingsKey, "Language=" + (int)Localization.Language.French + "\n");

            BuildFirstScene();
            Run(0.1f);

            Assert.Equal(Localization.Language.Persian, Localization.SelectedLanguage);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SavedSelectionTheSceneDoesNotOfferLeavesNoLanguageAndAnswersTheSavedOne()
        {
            PlayerPrefs.SetString(Global.DefaultSettingsKey, "Language=" + (int)Localization.Language.French + "\n");
            // The SAVEDLNG entry also names French, so French stays selected with no dictionary
            // loaded and GetText returns keys as they are.
            PlayerPrefs.SetInt("SAVEDLNG", (int)Localization.Language.French);

            BuildFirstScene();
            Run(0.1f);

            Assert.Equal(Localization.Language.French, Localization.SelectedLanguage);
            Assert.Equal("Coins", Localization.GetText("Coins"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
