/*
 * Exercises the settings page shared by the menus, from its option components through to global
 * state and saved settings. The tests that use the page first build the first scene, then attach
 * option components as children of the page while it is still hidden, and then call ShowSettings
 * to bring it up through the main menu. They then drive the components and check Localization,
 * GlobalSettings, the gamepad key map and the text saved under the default settings key.
 * OnSettingsPage and KeyRow assemble the scene pieces, while ShowSettings and Tap advance the
 * engine loop. Dispose fails the test if the engine loop recorded any exception.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 12: the settings page (shared by the menus) with its language and controller options
    /// and gamepad keys, the localized components and the Persian text components.
    /// </summary>
    public class SettingsPagesTests : GameTest
    {
        /// <summary>
        /// Read from the SharedMenu instance at each use rather than cached, so helpers called
        /// after BuildFirstScene reach the page of the scene they just built.
        /// </summary>
        private static MenuPage SettingsPage { get { return SharedMenu.Instance.Settings; } }

        [Fact]
        public void ChoosingPersianSelectsAndSavesItAndTurnsTheLocalizedComponentsRightToLeft()
        {
            // The Persian dictionary is registered as a resource before the scene is built, so it
            // is in place when the scene loads its localization.
            Dictionary persian = ScriptableObject.CreateInstance<Dictionary>();
            persian.Keys = new Dictionary.TextKey[] { new Dictionary.TextKey() { Key = "Play", Value = "بازی" } };
            EngineLoop.SetResource("Localization/Persian", persian);
            // Seeds English as the saved language, so a single Next on the language box moves to
            // Persian.
            PlayerPrefs.SetString(Global.DefaultSettingsKey, "Language=" + (int)Localization.Language.English + "\n");
            BuildFirstScene();
            LanguageOptionBox box = OnSettingsPage("Language").AddComponent<LanguageOptionBox>();
            GameObject play = OnSettingsPage("Play");
            play.AddComponent<Text>();
            play.AddComponent<LocalizedText>().Key = "Play";
            // Anchors from (0,0) to (0.25,1) put the panel in the left quarter, so a horizontal
            // mirror has a checkable result: x range [0, 0.25] becomes [1 − 0.25, 1 − 0] = [0.75,
            // 1], with y unchanged.
            RectTransform panel = play.GetComponent<RectTransform>();
            panel.anchorMin = new Vector2(0, 0);
            panel.anchorMax = new Vector2(0.25f, 1);
            play.AddComponent<RtlTransform>();
            ShowSettings();
            // With English selected the Persian dictionary plays no part, so the text still shows
            // the key itself.
            Assert.Equal("Play", play.GetComponent<Text>().text);

            // From English, one step of the option box reaches Persian, and the asserts below
            // expect it to be selected and saved immediately.
            box.Next();

            Assert.Equal(Localization.Language.Persian, Localization.SelectedLanguage);
            Assert.True(Localization.IsRightToLeft);
            Assert.Equal("بازی", play.GetComponent<Text>().text);
            Assert.Equal(new Vector2(0.75f, 0), panel.anchorMin);
            Assert.Equal(new Vector2(1, 1), panel.anchorMax);
            // Contains is used because the saved string holds other settings lines too; the
            // trailing newline stops the expected value from matching a longer number that starts
            // with the same digits.
            Assert.Contains("Language=" + (int)Localization.Language.Persian + "\n", SavedSettings());
        }

        [Fact]
        public void ChoosingTheControllerSetsAndSavesItSwitchesThePadAndTheTypeImageFollows()
        {
            BuildFirstScene();
            GamePad pad = BuildGamePad();
            ControllerOptionBox box = OnSettingsPage("Controller").AddComponent<ControllerOptionBox>();
            ControlTypeImage image = OnSettingsPage("ControlImage").AddComponent<ControlTypeImage>();
            image.Image = image.gameObject.AddComponent<Image>();
            // Three separate sprite objects, so Assert.Same can tell which controller type the
            // image is showing.
            image.Classic = Sprite.Create(null, new Rect(), Vector2.zero);
            image.Modern = Sprite.Create(null, new Rect(), Vector2.zero);
            image.Gamepad = Sprite.Create(null, new Rect(), Vector2.zero);
            ControlTypeButton classic = OnSettingsPage("Classic").AddComponent<ControlTypeButton>();
            // The border and its yellow selected colour let the test tell the selected state from
            // the unselected one: while GamePad is chosen the border keeps the button's own Color,
            // and after Click it turns yellow.
            classic.SelectedBorder = classic.gameObject.AddComponent<Image>();
            classic.SelectedColor = Color.yellow;
            ShowSettings();
            // Classic is the controller before any change, so its sprite shows first.
            Assert.Same(image.Classic, image.Image.sprite);

            // Next steps through Classic, then Modern1, then GamePad; the short Run lets the image
            // and the pad follow the change.
            box.Next();
            Run(0.1f);
            Assert.Equal(ControllerType.Modern1, GlobalSettings.MyInstance.Controller);
            Assert.Same(image.Modern, image.Image.sprite);
            box.Next();
            Run(0.1f);

            Assert.Equal(ControllerType.GamePad, GlobalSettings.MyInstance.Controller);
            // The controller choice is persisted as ExtraInt1.
            Assert.Contains("ExtraInt1=" + (int)ControllerType.GamePad + "\n", SavedSettings());
            // Choosing GamePad makes the GPad the active interface and deactivates the touch pad
            // at Pads[0].
            Assert.IsType<GPad>(pad.Interface);
            Assert.True(pad.Interface.gameObject.activeSelf);
            Assert.False(pad.Pads[0].gameObject.activeSelf);
            Assert.Same(image.Gamepad, image.Image.sprite);
            Assert.Equal(classic.Color, classic.SelectedBorder.color);
            // The Classic button selects Classic directly, out of the option box order, and
            // switches the pad back to Pads[0].
            classic.Click();
            Run(0.1f);
            Assert.Equal(ControllerType.Classic, GlobalSettings.MyInstance.Controller);
            Assert.Contains("ExtraInt1=" + (int)ControllerType.Classic + "\n", SavedSettings());
            Assert.Same(pad.Pads[0], pad.Interface);
            Assert.Same(image.Classic, image.Image.sprite);
            Assert.Equal(Color.yellow, classic.SelectedBorder.color);
        }

        [Fact]
        public void ChangeWaitsForThePadKeyStoresItForTheActionAndThePadUsesIt()
        {
            BuildFirstScene();
            // Set before the pad is built so the pad runs in gamepad mode when Jump is read at the
            // end.
            GlobalSettings.MyInstance.Controller = ControllerType.GamePad;
            GamePad pad = BuildGamePad();
            GamePadKeyConfig jump = KeyRow(GPadConfig.KeyCode.Jump);
            GamePadKeyConfig fire = KeyRow(GPadConfig.KeyCode.Fire);
            ShowSettings();
            // Labels show the KeyCode name, and Jump starts on Joystick1Button0.
            Assert.Equal("Joystick1Button0", jump.Lable.text);

            // Change puts the row into a waiting state: its label shows "-?-" and the other rows'
            // change buttons are disabled, so only one key can wait at a time.
            jump.Change();
            Run(0.1f);
            Assert.Equal("-?-", jump.Lable.text);
            Assert.False(fire.ChangeButton.interactable);
            // A full press and release over two frames is what ends the wait and assigns the key.
            Tap(KeyCode.Joystick1Button2);

            // The new key is checked in the Settings key map and in the saved text under
            // "Key.Jump=".
            Assert.Equal(KeyCode.Joystick1Button2, Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Jump).GamepadKey);
            Assert.Contains("Key.Jump=" + (int)KeyCode.Joystick1Button2 + "\n", SavedSettings());
            Assert.Equal("Joystick1Button2", jump.Lable.text);
            Assert.True(fire.ChangeButton.interactable);
            // The key is held for a single frame and not released, so Jump is read in the same
            // frame the pad sees the press.
            EngineLoop.Press(KeyCode.Joystick1Button2);
            EngineLoop.Frame();
            Assert.True(pad.Interface.Jump);
        }

        [Fact]
        public void TextComponentsShowTheirTextWithPersianDigits()
        {
            BuildFirstScene();
            // The camera only serves as the Position transform of the TextScreen entry.
            GameObject camera = new GameObject("Camera", typeof(Camera));
            Persian3DText mesh = new GameObject("World", typeof(TextMesh)).AddComponent<Persian3DText>();
            // No language is saved, so Persian is selected; each component is expected to replace
            // ASCII digits with Persian digits and leave the other characters alone, e.g. "1-4"
            // turns into "۱-۴".
            mesh.Text = "World 1-4";
            PersianGUIText gui = new GameObject("Time", typeof(GUIText)).AddComponent<PersianGUIText>();
            gui.Text = "Time 300";
            TextScreen screen = new GameObject("Help").AddComponent<TextScreen>();
            screen.Style = new GUIStyle();
            screen.Data = new TextScreen.TextScreenData[] { new TextScreen.TextScreenData() { Text = "Press 2", Position = camera.transform } };
            Run(0.1f);

            Assert.Equal("World ۱-۴", mesh.GetComponent<TextMesh>().text);
            Assert.Equal("Time ۳۰۰", gui.GetComponent<GUIText>().text);
            Assert.Equal("Press ۲", screen.Data[0].TranslatedText);
            // Changing Text after the first display checks that the conversion runs again on
            // update, not only once at start.
            gui.Text = "Time 299";
            Run(0.1f);
            Assert.Equal("Time ۲۹۹", gui.GetComponent<GUIText>().text);
        }

        [Fact]
        public void EscapeOrTheMenuKeyCancelsTheKeyChange()
        {
            BuildFirstScene();
            GamePadKeyConfig jump = KeyRow(GPadConfig.KeyCode.Jump);
            ShowSettings();

            jump.Change();
            // The Menu key cancels the wait: the old label comes back and the button is usable
            // again.
            Tap(KeyCode.Menu);
            Assert.Equal("Joystick1Button0", jump.Lable.text);
            Assert.True(jump.ChangeButton.interactable);
            jump.Change();
            // Escape cancels as well, so the Joystick1Button2 tap that follows must not be taken
            // as the new Jump key.
            Tap(KeyCode.Escape);
            Tap(KeyCode.Joystick1Button2);

            Assert.Equal(KeyCode.Joystick1Button0, Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Jump).GamepadKey);
            Assert.Equal("Joystick1Button0", jump.Lable.text);
            Assert.DoesNotContain("Key.Jump=" + (int)KeyCode.Joystick1Button2 + "\n", SavedSettings());
        }

        public override void Dispose()
        {
            // Snapshotted before base.Dispose and asserted after it, so teardown always completes
            // even when the test fails on recorded exceptions.
            System.Exception[] exceptions = System.Linq.Enumerable.ToArray(EngineLoop.Exceptions);
            base.Dispose();
            Assert.Empty(exceptions);
        }

        #region Helpers

        /// <summary>
        /// An object on the settings page (which is hidden until shown)
        /// </summary>
        private static GameObject OnSettingsPage(string name)
        {
            // A RectTransform, so UI components such as Text and RtlTransform have anchors to work
            // on.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(SettingsPage.transform);
            return go;
        }

        /// <summary>
        /// The main menu shows the settings page; the page comes in
        /// </summary>
        private static void ShowSettings()
        {
            // 1.5 seconds lets the first scene reach its menu before the page is requested, and
            // 0.5 seconds lets the page finish coming in.
            Run(1.5f);
            GameMainMenu.Instance.ShowPage(SettingsPage);
            Run(0.5f);
        }

        /// <summary>
        /// A key pressed in one frame and released in the next
        /// </summary>
        private static void Tap(KeyCode key)
        {
            // Press and release fall in separate frames, so the key reads as down in one frame and
            // up in the next.
            EngineLoop.Press(key);
            EngineLoop.Frame();
            EngineLoop.Release(key);
            EngineLoop.Frame();
        }

        private static string SavedSettings()
        {
            return PlayerPrefs.GetString(Global.DefaultSettingsKey);
        }

        /// <summary>
        /// The GamePad of a level with its touch pad (Modern: jump and shoot buttons) and the gamepad pad
        /// </summary>
        private static GamePad BuildGamePad()
        {
            GameObject go = new GameObject("GamePad");
            // The object stays inactive while it is assembled, so in Unity the components' Awake
            // and OnEnable run only after activation, once Pads are set.
            go.SetActive(false);
            GamePad pad = go.AddComponent<GamePad>();
            ModernPad1 modern = new GameObject("Modern").AddComponent<ModernPad1>();
            modern.transform.SetParent(go.transform);
            modern.JumpButton = new GameObject("Jump").AddComponent<Skill.Framework.IO.JoyButton>();
            modern.JumpButton.transform.SetParent(modern.transform);
            modern.ShootButton = new GameObject("Shoot").AddComponent<Skill.Framework.IO.JoyButton>();
            modern.ShootButton.transform.SetParent(modern.transform);
            GameObject gamepad = new GameObject("Gamepad", typeof(GPad));
            gamepad.transform.SetParent(go.transform);
            // Order matters: index 0 is the modern touch pad and index 1 is the gamepad pad, and
            // the tests check Pads[0] by position.
            pad.Pads = new GamePadInterface[] { modern, gamepad.GetComponent<GPad>() };
            go.SetActive(true);
            return pad;
        }

        /// <summary>
        /// A gamepad key row under the page's GPadConfig, with its pulse, button and label
        /// </summary>
        private static GamePadKeyConfig KeyRow(GPadConfig.KeyCode key)
        {
            // The first KeyRow call creates the GPadConfig holder and later calls reuse it, so
            // every row sits under one config.
            Transform keys = FindChild(SettingsPage.transform, "GamepadKeys");
            if (keys == null)
                keys = OnSettingsPage("GamepadKeys").AddComponent<GPadConfig>().transform;
            GameObject row = new GameObject(key.ToString());
            row.transform.SetParent(keys);
            // A pulse curve that scales 1 → 1.1 → 1 over one second.
            row.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 1f), new Keyframe(0.5f, 1.1f), new Keyframe(1f, 1f));
            GamePadKeyConfig config = row.AddComponent<GamePadKeyConfig>();
            config.Key = key;
            // The button and label are children of the row, and the config refers to them
            // directly.
            config.ChangeButton = new GameObject("Change", typeof(Button)).GetComponent<Button>();
            config.ChangeButton.transform.SetParent(row.transform);
            config.Lable = new GameObject("Label", typeof(Text)).GetComponent<Text>();
            config.Lable.transform.SetParent(row.transform);
            return config;
        }

        #endregion
    }
}
