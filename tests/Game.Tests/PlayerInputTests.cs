/*
 * Tests that a level's player runs, jumps and fires from keyboard input and from two touch pads.
 * Each test starts a level with Play, feeds input through EngineLoop (axes, keys or touches),
 * advances time with Run or Frame, then checks the player's position, IsJumping and
 * GameInput.Fire. The touch tests first build both pads under the level's GamePad with AddPads.
 * They then pick one through GlobalSettings.Controller and confirm the GamePad switched its
 * Interface to it before touching.
 */
using UnityEngine;
using Skill.Framework.IO;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests
{
    /// <summary>
    /// The controls of a level (issue 6): the touch pads, the gamepad and the keyboard drive the
    /// player through GameInput, the pad chosen by GlobalSettings.Controller.
    /// </summary>
    public class PlayerInputTests : GameTest
    {
        /// <summary>
        /// Finger id of the first touch; a second touch uses Finger + 1 so the two count as
        /// separate fingers.
        /// </summary>
        private const int Finger = 1;

        [Fact]
        public void KeyboardDrivesPlayer()
        {
            LevelScene level = Play();
            EngineLoop.SetAxis("Horizontal", 1);
            EngineLoop.Press(KeyCode.LeftShift);
            // The axis and the Shift key stay held for the whole second, so the player must have
            // moved past x = 5.
            Run(1);
            Assert.True(level.Player.transform.position.x > 5);

            EngineLoop.Press(KeyCode.Space);
            Run(0.1f);
            Assert.True(level.Player.IsJumping);

            EngineLoop.Press(KeyCode.LeftControl);
            // One frame lets the pressed key reach GameInput before Fire is read.
            EngineLoop.Frame();
            Assert.True(GameInput.Fire);
        }

        [Fact]
        public void StickPadDrivesPlayerWhenModern1Chosen()
        {
            LevelScene level = Play();
            Pads pads = AddPads(level);
            GlobalSettings.MyInstance.Controller = ControllerType.Modern1;
            // Setting Controller alone must switch the GamePad's Interface to the Modern1 pad.
            Assert.Same(pads.Modern1, level.Pad.Interface);
            level.Player.Size = PlayerSize.BigFire;

            // The thumb goes down on the stick and slides a radius to the right: run right.
            Touch(Center(pads.Modern1.Move), TouchPhase.Began);
            // The offset is Radius times Screen.height pixels, so Radius 0.1 on a 600-pixel screen
            // slides the thumb 60 pixels right.
            Touch(Center(pads.Modern1.Move) + new Vector2(pads.Modern1.Move.Radius * Screen.height, 0), TouchPhase.Moved);
            Run(1);
            Assert.True(level.Player.transform.position.x > 5);

            // In one frame the stick finger lifts while a second finger lands on the jump button.
            Touch(Center(pads.Modern1.Move), TouchPhase.Ended, Center(pads.Modern1.JumpButton));
            Run(0.1f);
            Assert.True(level.Player.IsJumping);

            // Touch already runs a Frame, so Fire can be checked without calling Run.
            Touch(Center(pads.Modern1.ShootButton));
            Assert.True(GameInput.Fire);
        }

        [Fact]
        public void ButtonPadDrivesPlayerWhenClassicChosen()
        {
            LevelScene level = Play();
            Pads pads = AddPads(level);
            GlobalSettings.MyInstance.Controller = ControllerType.Classic;
            Assert.Same(pads.Classic, level.Pad.Interface);
            level.Player.Size = PlayerSize.BigFire;

            // The touch stays set across later frames, so RightRun is held for the whole Run(1).
            Touch(Center(pads.Classic.RightRun));
            Run(1);
            Assert.True(level.Player.transform.position.x > 5);

            Touch(Center(pads.Classic.JumpButton));
            Run(0.1f);
            Assert.True(level.Player.IsJumping);

            Touch(Center(pads.Classic.ShootRight));
            Assert.True(GameInput.Fire);
        }

        #region Helpers

        private class Pads
        {
            public GPad GPad;
            public ModernPad1 Modern1;
            public ModernPad2 Classic;
        }

        /// <summary>
        /// The touch pads beside the keyboard pad of the level's GamePad, as the scene holds them
        /// </summary>
        private static Pads AddPads(LevelScene level)
        {
            // The GPad is read from slot 0 before Pads is replaced below; the cast throws if slot
            // 0 holds another pad type.
            Pads pads = new Pads { GPad = (GPad)level.Pad.Pads[0] };
            GameObject pad = level.Pad.gameObject;

            GameObject modern1 = Child("Modern1", pad);
            pads.Modern1 = modern1.AddComponent<ModernPad1>();
            pads.Modern1.Move = Element<JoyStick>("Stick", modern1, 0);
            pads.Modern1.JumpButton = Element<JoyButton>("Jump", modern1, 5);
            pads.Modern1.ShootButton = Element<JoyButton>("Shoot", modern1, 4);

            GameObject classic = Child("Classic", pad);
            ModernPad2 buttons = classic.AddComponent<ModernPad2>();
            buttons.Left = Element<JoyButton>("Left", classic, 0);
            buttons.Right = Element<JoyButton>("Right", classic, 1);
            buttons.LeftRun = Element<JoyButton>("LeftRun", classic, 2);
            buttons.RightRun = Element<JoyButton>("RightRun", classic, 3);
            buttons.ShootLeft = Element<JoyButton>("ShootLeft", classic, 4);
            buttons.ShootRight = Element<JoyButton>("ShootRight", classic, 5);
            buttons.JumpButton = Element<JoyButton>("Jump", classic, 6);
            buttons.Up = Element<JoyButton>("Up", classic, 7);
            buttons.Down = Element<JoyButton>("Down", classic, 8);
            buttons.ExcludeJump = new JoyButton[] { buttons.ShootLeft, buttons.ShootRight };
            pads.Classic = buttons;

            // The touch pads come first and the GPad last.
            level.Pad.Pads = new GamePadInterface[] { pads.Classic, pads.Modern1, pads.GPad };
            return pads;
        }

        /// <summary>
        /// A pad element in the slot-th place of a row along the bottom of the screen
        /// </summary>
        private static T Element<T>(string name, GameObject pad, int slot) where T : JoyElement
        {
            T element = Child(name, pad).AddComponent<T>();
            // Slots are 120-pixel squares 130 pixels apart, 10 from the left edge and 10 above the
            // bottom. Slot 5 spans x 660 to 780.
            element.Position = new Rect(10 + slot * 130, Screen.height - 130, 120, 120);
            return element;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Centre of the element in touch coordinates (pixels, origin bottom-left)
        /// </summary>
        private static Vector2 Center(JoyElement element)
        {
            // Position uses a top-left origin, so y is flipped. With a 600-pixel screen, a slot's
            // Rect starts at y 470 with centre 530, which gives touch y 70.
            return new Vector2(element.Position.center.x, Screen.height - element.Position.center.y);
        }

        /// <summary>
        /// One finger on the screen (a second finger on other, if given), held from the next frame
        /// </summary>
        private static void Touch(Vector2 position, TouchPhase phase = TouchPhase.Began, Vector2? other = null)
        {
            Touch first = new Touch { fingerId = Finger, position = position, phase = phase };
            // Only the first touch takes the given phase; a second finger always begins.
            if (other == null)
                EngineLoop.SetTouches(first);
            else
                EngineLoop.SetTouches(first, new Touch { fingerId = Finger + 1, position = other.Value, phase = TouchPhase.Began });
            // The frame delivers the new touches, so callers can check input state right after
            // Touch returns.
            EngineLoop.Frame();
        }

        #endregion
    }
}
