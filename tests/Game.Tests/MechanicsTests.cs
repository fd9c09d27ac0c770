/*
 * Tests the moving parts and triggers of a level by building each part in a scene from
 * LevelPartsTest, advancing simulated time with Run and RunUntil, and checking positions, angles
 * and player state. Each part is configured before its SetActive(true) call, so its start-up code
 * sees the test's fields. Player input goes through the static EngineLoop (keys, axes, mouse) and
 * GameInput flags. Keys that a test presses are released inside that test. The private builders at
 * the end (spring, wind, lava, fire bar, trigger box) fix the coordinates that the assertions
 * compare against.
 */
using Skill.Framework;
using Skill.Framework.Audio;
using Skill.Framework.Dynamics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 9: the moving parts of a level (lifts, cloud, spring, wind, water, lava, fire bar) and
    /// its triggers, each built as a level scene holds it, with the player of LevelScene.
    /// </summary>
    public class MechanicsTests : LevelPartsTest
    {
        [Fact]
        public void LiftCarriesThePlayerUpAndItsStepsWrapToTheBottom()
        {
            LevelScene level = Level();
            // The lift's fields are set before it is activated, because the steps are laid out
            // when it starts.
            Lift lift = Inactive("Lift", new Vector3(0, 6, 0)).AddComponent<Lift>();
            lift.StepPrefab = Prefab("Step", typeof(BoxCollider), typeof(LiftStep));
            lift.StepPrefab.GetComponent<BoxCollider>().size = new Vector3(2, 0.4f, 1);
            // With randomizing off, the step heights traced below are fixed.
            lift.RandomizeOnStart = false;
            lift.gameObject.SetActive(true);
            Run(0.05f);
            // Child 3 is the fourth of the lift's four steps; the count is checked at the end.
            LiftStep step = lift.transform.GetChild(3).GetComponent<LiftStep>();

            StandOn(level, step.GetComponent<Collider>(), step.Thickness);
            float start = step.transform.position.y;
            Run(1);

            // One second at the lift's speed raises the step by 2, and the player stays on its
            // top.
            Assert.Equal(start + 2, step.transform.position.y, 1);
            Assert.Equal(step.transform.position.y + step.Thickness, level.Player.transform.position.y, 1);

            // At the top (10) the step goes out and comes back in at the bottom (2): the contact
            // ends there.
            for (int i = 0; i < 210; i++)
            {
                Run(1 / 60f);
                // When the player ends up more than 1 away from the step's top, the contact is
                // parted by hand. This is how the wrap to the bottom ends the ride.
                if (Mathf.Abs(step.transform.position.y + step.Thickness - level.Player.transform.position.y) > 1)
                    LevelScene.Part(level.Player.gameObject, step.GetComponent<Collider>());
            }
            // The step wraps rather than being destroyed or respawned: it stays active, lands low
            // (2 to 4), and the lift still has 4 children.
            Assert.True(step.gameObject.activeSelf);
            Assert.InRange(step.transform.position.y, 2, 4);
            Assert.False(level.Player.IsGrounded);
            Assert.Equal(4, lift.transform.childCount);
        }

        [Fact]
        public void SlidingLiftSwingsAroundItsPlaceCarryingThePlayer()
        {
            LevelScene level = Level();
            GameObject go = Inactive("Slide", new Vector3(0, 2, 0));
            go.AddComponent<BoxCollider>().size = new Vector3(2, 0.4f, 1);
            SlideLiftStep slide = go.AddComponent<SlideLiftStep>();
            // This is a horizontal slide, so only x is tracked.
            slide.Vertical = false;
            slide.Speed = 2;
            go.SetActive(true);
            StandOn(level, go.GetComponent<Collider>(), 0.2f);

            // The offset is the player's starting x relative to the slide. Slip is the largest
            // drift from that offset seen over 360 frames (6 s).
            float min = 0, max = 0, offset = level.Player.transform.position.x - go.transform.position.x, slip = 0;
            for (int i = 0; i < 360; i++)
            {
                Run(1 / 60f);
                float x = go.transform.position.x;
                min = Mathf.Min(min, x);
                max = Mathf.Max(max, x);
                slip = Mathf.Max(slip, Mathf.Abs(level.Player.transform.position.x - x - offset));
            }

            // First to the left, past DeltaMove (3) as it slows down, then as far to the right.
            Assert.InRange(min, -4.5f, -3);
            Assert.InRange(max, 3, 4.5f);
            // A drift under 0.1 means the player moved with the slide rather than staying behind.
            Assert.True(slip < 0.1f);
        }

        [Fact]
        public void CloudStartsMovingOnceThePlayerStandsOnItsMiddleAndNeverStops()
        {
            LevelScene level = Level();
            GameObject go = Inactive("Cloud", new Vector3(0, 2, 0));
            go.AddComponent<BoxCollider>().size = new Vector3(3, 0.4f, 1);
            go.AddComponent<TopBottom>().Top = Child("Top", go).transform;
            go.GetComponent<TopBottom>().Top.localPosition = new Vector3(0, 0.2f, 0);
            // Size is the half-width around the middle within which standing starts the cloud.
            go.AddComponent<MovingCloud>().Size = 0.5f;
            go.SetActive(true);

            // Under it on the ground, then on its edge (beyond Size): it stays.
            Run(0.3f);
            // The last argument puts the player 1 off the middle, which is beyond Size 0.5, so the
            // cloud must stay at x 0.
            StandOn(level, go.GetComponent<Collider>(), 0.2f, 1);
            Run(0.3f);
            Assert.Equal(0, go.transform.position.x);

            // Walking left onto the middle starts the cloud. It moves right, so the wait ends once
            // its x passes 0.
            EngineLoop.SetAxis("Horizontal", -1);
            RunUntil(() => go.transform.position.x > 0, 1);
            EngineLoop.SetAxis("Horizontal", 0);
            Run(1);
            // After one more second the cloud is at about 2.3 to 2.6, in line with the 2.5 per
            // second checked below.
            Assert.InRange(go.transform.position.x, 2.3f, 2.6f);

            // It goes on without the player.
            EngineLoop.Press(KeyCode.Space);
            // The jump lifts the player off before x is sampled, so the next second measures the
            // cloud alone.
            Run(0.1f);
            float x = go.transform.position.x;
            Run(1);
            Assert.False(level.Player.IsGrounded);
            Assert.Equal(x + 2.5f, go.transform.position.x, 1);
        }

        [Fact]
        public void SpringThrowsThePlayerHighWhenJumpIsHeldAndLowOtherwise()
        {
            LevelScene level = Level();
            Spring spring = BuildSpring();
            float high = SpringApex(level, spring, true);
            float low = SpringApex(level, spring, false);

            Player player = level.Player;
            // The apex of a throw at speed v under gravity g is v² / (2·|g|). The gravities are
            // negative, hence the -2. A held jump uses HoldJumpGravity and a higher power, and the
            // check is to whole units.
            Assert.Equal((float)System.Math.Pow(spring.HighPower * player.JumpSpeed, 2) / (-2 * player.HoldJumpGravity), high, 0);
            Assert.Equal((float)System.Math.Pow(spring.LowPower * player.JumpSpeed, 2) / (-2 * player.Gravity), low, 0);
        }

        [Fact]
        public void WindPushesThePlayerRightInsideItsRange()
        {
            LevelScene level = Level();
            Windzone wind = BuildWind(2);
            Run(0.1f);
            // BuildWind(2) blows from x 2 to 22 with a lead-in from -3 to 2, so x 5 is inside the
            // full push.
            WalkTo(level, 5);

            float x = level.Player.transform.position.x;
            Run(1);

            // The push is 2 units per second. The sound plays, particles emit and the overlay is
            // at full alpha inside.
            Assert.Equal(x + 2, level.Player.transform.position.x, 1);
            Assert.True(wind.Audio.isPlaying);
            Assert.True(wind.Particle.emission.enabled);
            Assert.Equal(wind.Overlay.MaxAlpha, wind.Overlay.Image.color.a);
        }

        [Fact]
        public void WaterLevelMakesThePlayerSwimAndItsSurfaceSplashes()
        {
            LevelScene level = BuildLevel();
            // Swimming is switched on before the water is activated.
            level.Settings.Swim = true;
            GameObject waterObject = Inactive("Water", new Vector3(0, -1, 0));
            WaterRenderer surface = Child("Surface", waterObject).AddComponent<WaterRenderer>();
            surface.Width = 20;
            surface.Height = 8;
            Water water = waterObject.AddComponent<Water>();
            surface.Water = water;
            waterObject.AddComponent<TestWater>().Water = water;
            waterObject.SetActive(true);
            Run(0.5f);
            Player player = level.Player;
            Assert.True(player.Swim);

            // Sinking slowly (falling, it would be far below), a stroke in mid-water lifts it.
            float y = player.transform.position.y;
            // If the player were falling freely, 0.5 s would take it well below 0. Staying within
            // 0 to 1 shows the slow sinking.
            Assert.InRange(y, 0, 1);
            EngineLoop.Press(KeyCode.Space);
            Run(0.2f);
            EngineLoop.Release(KeyCode.Space);
            Assert.True(player.transform.position.y > y);

            // A click on the water splashes its surface there; the waves spread from it.
            EngineLoop.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            EngineLoop.SetMouseButton(0, true);
            Run(1 / 60f);
            EngineLoop.SetMouseButton(0, false);
            Run(0.1f);
            float x = Camera.main.transform.position.x;
            // Water at -1 with Height 8 puts the resting surface at 7. At least one point within
            // 0.3 of the click has moved off 7.
            Assert.Contains(surface.Surface, p => Mathf.Abs(p.x - x) < 0.3f && Mathf.Abs(p.y - 7) > 0.01f);
            // After 0.1 s, every point 1 or more from the click is still at rest, so the waves
            // have started from the click and not elsewhere.
            Assert.All(surface.Surface, p => Assert.True(Mathf.Abs(p.x - x) < 1 || p.y == 7));
        }

        [Fact]
        public void LavaBurstsWithASplashAndItsFireKillsTheSmallPlayer()
        {
            LevelScene level = Level();
            Lava lava = BuildLava(out LavaUp burst);
            ThrowUp fire = burst.ThrowUp.GetComponent<ThrowUp>();
            // The first burst is waited for with a limit of 3.1 s.
            RunUntil(() => fire.gameObject.activeSelf, 3.1f);

            Assert.True(fire.gameObject.activeSelf);
            // At the burst's x of 3, the lava surface is raised above 0 while it bursts.
            Assert.True(lava.GetHeight(3) > 0);
            Assert.True(burst.Particle.emission.enabled);
            Assert.True(burst.Splash.activeSelf);
            Run(0.5f);
            // The fire has risen more than 3 above the lava surface at -2.
            Assert.True(fire.transform.position.y > -2 + 3);

            // The player starts small, so a single hit kills it.
            LevelScene.Collide(fire.gameObject, level.Player.GetComponent<Collider>(), fire.transform.position, Vector3.left);
            Assert.True(level.Player.IsDead);
        }

        [Fact]
        public void RollingFireBarTurnsAtItsSpeedAndItsFlamesFaster()
        {
            Level();
            RollingFire bar = BuildFireBar(out Transform flame);
            Run(1 / 60f);
            // Angles are read after one frame, and the elapsed time is taken from Time.time rather
            // than 0.5 s, so frame rounding cancels out.
            float angle = bar.transform.eulerAngles.z;
            float flameAngle = flame.localRotation.eulerAngles.z;
            float time = Time.time;

            Run(0.5f);

            time = Time.time - time;
            // DeltaAngle wraps both the expected and the measured turn into -180..180 so they can
            // be compared. The flames turn locally at Speed times PartSpeedFactor.
            Assert.Equal(Mathf.DeltaAngle(0, bar.Speed * time), Mathf.DeltaAngle(angle, bar.transform.eulerAngles.z), 1);
            Assert.Equal(Mathf.DeltaAngle(0, bar.Speed * bar.PartSpeedFactor * time), Mathf.DeltaAngle(flameAngle, flame.localRotation.eulerAngles.z), 1);
        }

        [Fact]
        public void StopTriggerStopsThePlayerWalkingOnItsOwn()
        {
            LevelScene level = Level();
            Collider stop = TriggerBox<StopPlayerTrigger>(new Vector3(3, 0.5f, 0));
            // ForceRight makes the player walk right without input, which is what the stop trigger
            // ends.
            GameInput.ForceRight = true;
            Run(0.5f);
            Assert.True(level.Player.transform.position.x > 0.5f);

            level.EnterTrigger(stop);
            Run(0.3f);
            float x = level.Player.transform.position.x;
            // Right input and a jump press after the stop must not move the player or lift it off
            // the ground.
            EngineLoop.SetAxis("Horizontal", 1);
            EngineLoop.Press(KeyCode.Space);
            Run(0.5f);

            Assert.Equal(x, level.Player.transform.position.x);
            Assert.True(level.Player.IsGrounded);
        }

        [Fact]
        public void ShiftTriggerMovesThePlayerAndItsSurroundingsBack()
        {
            LevelScene level = Level();
            Background back = Inactive("Back", new Vector3(10, 0, 5)).AddComponent<Background>();
            back.gameObject.SetActive(true);
            GameObject wrapped = Inactive("Wrapped", new Vector3(30, 0, 0));
            wrapped.AddComponent<ObjectWrapper2D>();
            wrapped.SetActive(true);
            Transform more = new GameObject("More").transform;
            more.position = new Vector3(25, 2, 0);
            // The trigger sits on the player's start at x 0. Only 'more' is listed in ShiftMore.
            // The background and the wrapped object are found without being listed.
            Collider trigger = TriggerBox<ShiftXPlayerTrigger>(new Vector3(0, 0.5f, 0), t => { t.DeltaX = -20; t.ShiftMore = new[] { more }; });
            Run(0.1f);
            float camera = level.Camera.transform.position.x;

            level.EnterTrigger(trigger);
            Run(1 / 60f);

            // Everything moves by DeltaX -20: player 0 to -20, camera by -20, background 10 to
            // -10, wrapped 30 to 10, and 'more' 25 to 5.
            Assert.Equal(-20, level.Player.transform.position.x, 1);
            Assert.Equal(camera - 20, level.Camera.transform.position.x, 1);
            Assert.Equal(-10, back.transform.position.x, 1);
            Assert.Equal(10, wrapped.transform.position.x);
            Assert.Equal(5, more.position.x);
        }

        [Fact]
        public void WaypointIsSetWhenThePlayerEntersAndClearedByItsReset()
        {
            LevelScene level = Level();
            WaypointTrigger waypoint = null;
            // This setup runs before the reset trigger's setup, so 'waypoint' is already assigned
            // when the reset's list is built.
            Collider enter = TriggerBox<WaypointTrigger>(new Vector3(2, 0.5f, 0), t => waypoint = t);
            // The list also holds a null entry. The reset still clears the real waypoint.
            Collider reset = TriggerBox<ResetWaypointTrigger>(new Vector3(4, 0.5f, 0), t => t.Waypoints = new[] { waypoint, null });
            Run(0.1f);

            level.EnterTrigger(enter);
            Assert.True(waypoint.IsTriggerd);
            level.EnterTrigger(reset);
            Assert.False(waypoint.IsTriggerd);
        }

        /// <summary>
        /// A zone of a level that counts the player's entries (what XTrigger's subclasses do on
        /// enter is their own)
        /// </summary>
        private sealed class EntryZone : XTrigger
        {
            /// <summary>
            /// The count of OnEnter calls, read by the polled zone test.
            /// </summary>
            public int Entries;

            protected override void OnEnter() { Entries++; }
        }

        [Fact]
        public void PolledZoneEntersOncePerVisitOfThePlayer()
        {
            LevelScene level = Level();
            // The zone gets no collider, so entries are found by polling the player's position. At
            // -0.5 it covers the player's start.
            GameObject go = Inactive("Zone", new Vector3(-0.5f, 0, 0));
            EntryZone zone = go.AddComponent<EntryZone>();
            go.SetActive(true);
            Run(0.5f);
            Assert.Equal(1, zone.Entries);
            // Moving to x 3 leaves the zone, and moving back to 0 is a second visit. Staying
            // inside for 0.5 s counted only once.
            level.Player.transform.position = new Vector3(3, 0, 0);
            Run(0.1f);
            level.Player.transform.position = new Vector3(0, 0, 0);
            Run(0.5f);
            Assert.Equal(2, zone.Entries);
        }

        [Fact]
        public void DownwardLiftFillsFromTheBottomAndWrapsItsStepsToTheTop()
        {
            Level();
            Lift lift = Inactive("Lift", new Vector3(0, 6, 0)).AddComponent<Lift>();
            lift.StepPrefab = Prefab("Step", typeof(BoxCollider), typeof(LiftStep));
            // With a negative speed the lift runs down. With Height 7 at y 6, its steps start at
            // 4.5, 6.5 and 8.5.
            lift.Speed = -2;
            lift.Height = 7;
            lift.RandomizeOnStart = false;
            lift.gameObject.SetActive(true);
            Run(1 / 60f);
            // Child 0 is the lowest step. It reaches the bottom at 2.5 after 1 s (4.5 - 2·1).
            Transform lowest = lift.transform.GetChild(0);
            for (int i = 0; i < 3; i++)
                Assert.Equal(4.5f + 2 * i, lift.transform.GetChild(i).position.y, 1);

            // Out at the bottom (2.5) at 1 s, back in at the top (9.5) when the highest is 2 below.
            Run(1.7f);

            Assert.True(lowest.gameObject.activeSelf);
            Assert.InRange(lowest.position.y, 8.5f, 9.5f);
            Assert.Equal(4, lift.transform.childCount);
            // The wrapped step keeps the lift's speed of -2.
            Assert.Equal(-2, lowest.GetComponent<LiftStep>().Speed);
        }

        /// <summary>
        /// A downward lift of one step-down step at a time (the step starts 8 above the lift)
        /// </summary>
        private static Lift StepDownLift(Vector3 position)
        {
            Lift lift = Inactive("Lift", position).AddComponent<Lift>();
            lift.StepPrefab = Prefab("Step", typeof(BoxCollider), typeof(LiftStepDown));
            // The speed of -4, Height 24 and StepDifference 20 give one step at a time, which the
            // tests find as child 0.
            lift.Speed = -4;
            lift.Height = 24;
            lift.StepDifference = 20;
            lift.RandomizeOnStart = false;
            lift.gameObject.SetActive(true);
            return lift;
        }

        [Fact]
        public void StepDownPullsASwimmingPlayerBesideItAlong()
        {
            LevelScene level = BuildLevel();
            level.Settings.Swim = true;
            // DeadHeight is lowered so that being carried down does not count as falling out of
            // the level.
            level.Settings.DeadHeight = -30;
            Lift lift = StepDownLift(Vector3.zero);
            Run(0.1f);
            Player player = level.Player;
            Transform step = lift.transform.GetChild(0);

            // The step (from 8, going down) reaches the sinking player and takes it down at its
            // own speed, faster than it sinks.
            RunUntil(() => step.position.y - player.transform.position.y < 1.4f, 5);
            float y = player.transform.position.y;
            Run(0.5f);
            // The player now drops at the step's speed: 4 · 0.5 = 2 units in 0.5 s.
            Assert.Equal(-lift.Speed * 0.5f, y - player.transform.position.y, 0);

            // Beyond its Size (1.5) along x the player only sinks.
            player.transform.position = new Vector3(2, step.position.y, 0);
            Run(1 / 60f);
            y = player.transform.position.y;
            Run(0.2f);
            // The drop is limited to swim sinking: at most SwimMaxFallSpeed · 0.2, plus 0.01 of
            // slack.
            Assert.True(y - player.transform.position.y <= 0.2f * player.SwimMaxFallSpeed + 0.01f);
        }

        [Fact]
        public void StepDownSpawnedBesideASwimmingPlayerPullsItOnlyByItsOwnMove()
        {
            LevelScene level = BuildLevel();
            level.Settings.Swim = true;
            level.Player.transform.position = new Vector3(0, 10, 0);
            Run(0.1f);
            float y = level.Player.transform.position.y;
            // Its one step appears at the player's height + 0.5.
            StepDownLift(new Vector3(0, y - 7.5f, 0));
            Run(0.1f);
            // In 0.1 s the player drops at most 0.5, so it is not snapped onto the step's
            // position.
            Assert.InRange(level.Player.transform.position.y, y - 0.5f, y);
        }

        [Fact]
        public void TempIgnoreColliderGivesBackEveryColliderOfOverlappingWindows()
        {
            LevelScene level = Level();
            TempIgnoreCollider ignore = level.Player.gameObject.AddComponent<TempIgnoreCollider>();
            Collider player = level.Player.GetComponent<Collider>();
            Collider first = Inactive("First", new Vector3(2, 0.5f, 0)).AddComponent<BoxCollider>();
            Collider second = Inactive("Second", new Vector3(3, 0.5f, 0)).AddComponent<BoxCollider>();
            Run(0.1f);
            // The second window starts 0.2 s into the first 0.5 s window, so the two overlap. The
            // check at 0.8 s is after both have ended at 0.5 and 0.7 s.
            ignore.Disable(0.5f, first);
            Run(0.2f);
            ignore.Disable(0.5f, second);
            Assert.True(Physics.GetIgnoreCollision(player, first) && Physics.GetIgnoreCollision(player, second));
            Run(0.6f);
            // Both colliders collide again, so the later window did not leave the earlier collider
            // ignored.
            Assert.False(Physics.GetIgnoreCollision(player, first) || Physics.GetIgnoreCollision(player, second));
        }

        [Fact]
        public void SpringLocksInputWhileItThrowsAndIgnoresAJumpingPlayer()
        {
            LevelScene level = Level();
            Spring spring = BuildSpring();
            Run(0.1f);

            // Jumping up through its top: nothing.
            WalkTo(level, 2);
            EngineLoop.Press(KeyCode.Space);
            Run(0.6f);
            EngineLoop.Release(KeyCode.Space);
            Assert.Equal(1, spring.Top.position.y, 2);

            // Shift is held during the throw, so the landing is at running speed.
            EngineLoop.Press(KeyCode.LeftShift);
            StandOn(level, spring.Top.GetComponent<Collider>(), 0);
            Run(1 / 60f);
            Assert.True(GameInput.DisableMove);
            Assert.True(GameInput.DisableJump);
            // Moving is unlocked once the player is airborne, but jumping stays locked until
            // later.
            RunUntil(() => level.Player.IsJumping, 2);
            Assert.False(GameInput.DisableMove);
            EngineLoop.SetAxis("Horizontal", 1);
            Run(0.5f);
            Assert.False(GameInput.DisableJump);
            // Running when it landed: the run speed in the air.
            float x = level.Player.transform.position.x;
            Run(0.1f);
            // In 0.1 s of air the player covers RunSpeed · 0.1.
            Assert.Equal(level.Player.RunSpeed * 0.1f, level.Player.transform.position.x - x, 1);
        }

        [Fact]
        public void WindOnlyPushesBetweenItsEndsAndFadesInOverItsLeadIn()
        {
            LevelScene level = Level();
            // The wind blows from 5 to 25, with a lead-in from 0 to 5 and a tail from 25 to 30.
            Windzone wind = BuildWind(5);
            Run(0.1f);

            // In the lead-in (0 to 5) its particles and overlay grow with the way in; no push.
            WalkTo(level, 2.5f);
            float x = level.Player.transform.position.x;
            Run(0.5f);
            Assert.Equal(x, level.Player.transform.position.x);
            // At x 2.5 the effects are half grown: alpha 0.3 · 2.5 / 5 = 0.15, emission 10 · 2.5 /
            // 5 = 5, and the particles are 5 behind the player.
            Assert.Equal(0.3f * x / 5, wind.Overlay.Image.color.a, 2);
            Assert.Equal(10 * x / 5, wind.Particle.emission.rateOverTime.constant, 1);
            Assert.Equal(x - 5, wind.Particle.transform.position.x, 2);

            // Brought back before the lead-in from inside the wind (as a respawn does): no push, no overlay.
            WalkTo(level, 10);
            // The player is placed directly before the lead-in without walking back out, as a
            // respawn would place it.
            level.Player.transform.position = new Vector3(-2, level.Player.transform.position.y, 0);
            Run(0.1f);
            x = level.Player.transform.position.x;
            Run(0.5f);
            Assert.Equal(x, level.Player.transform.position.x);
            Assert.False(wind.Overlay.Image.gameObject.activeSelf);

            // Past its end and tail (25 to 30): still, silent, no particles.
            WalkTo(level, 31);
            x = level.Player.transform.position.x;
            Run(0.5f);
            Assert.Equal(x, level.Player.transform.position.x);
            Assert.False(wind.Audio.isPlaying);
            Assert.False(wind.Particle.emission.enabled);
        }

        [Fact]
        public void LavaBurstTurnsItsFireOverOnTheWayDownAndEndsWithAFallingSplash()
        {
            Level();
            Lava lava = BuildLava(out LavaUp burst);
            Transform fire = burst.ThrowUp.transform;
            RunUntil(() => fire.gameObject.activeSelf, 3.1f);
            float start = Time.time;
            // 2 * Force / Gravity - 0.02 s: 2.43 s; turned over from 60 % of it.
            float back = 2 * 12 / 9.81f - 0.02f;
            // At 55 % of that time (about 1.33 s) the fire still points up. At 65 % it has turned
            // to 180 degrees, and the particles' start rotation is π.
            Run(back * 0.55f);
            Assert.Equal(0, fire.eulerAngles.z, 1);
            Run(back * 0.1f);
            Assert.Equal(180, fire.eulerAngles.z, 1);
            Assert.Equal(Mathf.PI, burst.Particle.main.startRotation.constant, 3);
            RunUntil(() => !burst.Particle.emission.enabled, 3);
            Assert.Equal(back, Time.time - start, 1);
            // The burst ends at the throw time, and the surface at x 3 has then dropped below 0.
            Assert.True(lava.GetHeight(3) < 0);

            // Back down it rests, out of sight, until the next burst Interval (3 +- 0.5 s) after the last.
            Run(0.1f);
            Assert.False(fire.gameObject.activeSelf);
            // The resting fire is hidden back at the burst point, y -2.
            Assert.Equal(-2, fire.position.y, 3);
            RunUntil(() => fire.gameObject.activeSelf, 2);
            // The next burst is measured from the start of the last one.
            Assert.InRange(Time.time - start, 2.5f, 3.55f);
        }

        [Fact]
        public void FireHurtsThePlayerAtMostOncePerInterval()
        {
            LevelScene level = Level();
            // The player starts big, so the first hit only shrinks it. That makes a second, lethal
            // hit measurable.
            level.Player.Size = PlayerSize.Big;
            Lava lava = BuildLava(out LavaUp burst);
            // The burst component is disabled and the fire is activated by hand, so only
            // DamageOnCollid is tested.
            burst.enabled = false;
            GameObject fire = burst.ThrowUp;
            fire.SetActive(true);
            fire.GetComponent<DamageOnCollid>().Interval = 3;
            Collider player = level.Player.GetComponent<Collider>();

            float hit = Time.time;
            LevelScene.Collide(fire, player, fire.transform.position, Vector3.left);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            // Past the player's blinking (2 s) but within the interval (game time): no hit.
            RunUntil(() => Time.time > hit + 2.5f, 5);
            LevelScene.Collide(fire, player, fire.transform.position, Vector3.left);
            Assert.False(level.Player.IsDead);
            RunUntil(() => Time.time > hit + 3, 5);
            LevelScene.Collide(fire, player, fire.transform.position, Vector3.left);
            // After 3 s of game time a hit lands again and kills the small player.
            Assert.True(level.Player.IsDead);
        }

        [Fact]
        public void FireBarOffScreenKeepsItsAngle()
        {
            Level();
            RollingFire bar = BuildFireBar(out Transform flame);
            Run(1 / 60f);
            // The bar's parent is the post. Disabling its renderer and the three flames' renderers
            // leaves nothing visible.
            foreach (Renderer renderer in bar.transform.parent.GetComponentsInChildren<Renderer>())
                renderer.enabled = false;
            float angle = bar.transform.eulerAngles.z;

            Run(0.5f);

            // Nothing is drawn, so the bar does not turn.
            Assert.Equal(angle, bar.transform.eulerAngles.z);
        }

        [Fact]
        public void ShiftTriggerShiftsOnceACrossingAndAgainOnTheNextLap()
        {
            LevelScene level = Level();
            Collider trigger = TriggerBox<ShiftXPlayerTrigger>(new Vector3(0, 0.5f, 0), t => t.DeltaX = -20);
            Run(0.1f);

            level.EnterTrigger(trigger);
            Run(0.1f);
            // A second enter 0.1 s after the first shifts nothing more.
            level.EnterTrigger(trigger);
            Run(0.1f);
            Assert.Equal(-20, level.Player.transform.position.x, 1);

            Run(1);
            level.EnterTrigger(trigger);
            Run(0.1f);
            // After 1 s the next enter is a new crossing and shifts by another -20.
            Assert.Equal(-40, level.Player.transform.position.x, 1);
        }

        #region The level

        /// <summary>
        /// A spring at x 2: base at 0, middle at 0.5 and the top the player stands on at 1
        /// </summary>
        private static Spring BuildSpring()
        {
            GameObject go = Inactive("Spring", new Vector3(2, 0, 0));
            // The spring's object gets an AudioSource next to the Spring component.
            go.AddComponent<AudioSource>();
            Spring spring = go.AddComponent<Spring>();
            spring.Base = Child("Base", go).transform;
            spring.Middle = Child("Middle", go).transform;
            spring.Middle.localPosition = new Vector3(0, 0.5f, 0);
            spring.Top = Child("Top", go).transform;
            spring.Top.localPosition = new Vector3(0, 1, 0);
            spring.Top.gameObject.AddComponent<BoxCollider>();
            // A short smoothing time of 0.05 s lets the spring's parts settle within a few frames.
            spring.Smoothing = new SmoothingParameters { SmoothTime = 0.05f };
            go.SetActive(true);
            return spring;
        }

        /// <summary>
        /// How high the spring throws the player (holding jump or not), who then comes back on the ground
        /// </summary>
        private static float SpringApex(LevelScene level, Spring spring, bool holdJump)
        {
            if (holdJump)
                EngineLoop.Press(KeyCode.Space);
            StandOn(level, spring.Top.GetComponent<Collider>(), 0);
            float apex = 0;
            // The loop follows the player's height above the top (at 1) for up to 300 frames (5
            // s). It stops once the player has fallen 0.5 below the highest point.
            for (int i = 0; i < 300 && level.Player.transform.position.y - 1 > apex - 0.5f; i++)
            {
                Run(1 / 60f);
                apex = Mathf.Max(apex, level.Player.transform.position.y - 1);
            }
            EngineLoop.Release(KeyCode.Space);
            // The player is put back at x 0 and grounded, so a second call to SpringApex starts
            // the same way as the first.
            level.Player.transform.position = new Vector3(0, 0.5f, 0);
            Run(0.1f);
            level.StandOnGround();
            Run(0.1f);
            return apex;
        }

        /// <summary>
        /// Wind from x 'start' to 20 further, 5 of lead-in each side, with particles, sound and overlay
        /// </summary>
        private static Windzone BuildWind(float start)
        {
            GameObject go = Inactive("Wind", new Vector3(start, 0, 0));
            Windzone wind = go.AddComponent<Windzone>();
            wind.Particle = Child("Particles", go).AddComponent<ParticleSystem>();
            wind.Audio = Child("Sound", go).AddComponent<AudioSource>();
            // The clip is one second of mono sound at 44100 Hz.
            wind.Audio.clip = AudioClip.Create("Wind", 44100, 1, 44100, false);
            wind.Audio.gameObject.AddComponent<DynamicSoundVolume>();
            wind.Overlay = Child("Overlay", go).AddComponent<WindOverlay>();
            wind.Overlay.Image = Child("Image", wind.Overlay.gameObject).AddComponent<Image>();
            go.SetActive(true);
            return wind;
        }

        /// <summary>
        /// Lava with its surface at -2, a burst at x 3: fire (ThrowUp, DamageOnCollid), particles, splash
        /// </summary>
        private static Lava BuildLava(out LavaUp burst)
        {
            // Lava at -4 with a surface Height of 2 gives the surface at -2, which the tests
            // compare against.
            GameObject go = Inactive("Lava", new Vector3(0, -4, 0));
            Lava lava = go.AddComponent<Lava>();
            LavaRenderer surface = Child("Surface", go).AddComponent<LavaRenderer>();
            surface.Width = 40;
            surface.Height = 2;
            surface.Water = lava;
            GameObject up = Child("Burst", go);
            up.transform.position = new Vector3(3, -2, 0);
            burst = up.AddComponent<LavaUp>();
            burst.Particle = Child("Particles", up).AddComponent<ParticleSystem>();
            burst.Splash = Child("Splash", up);
            // The splash and the fire start inactive. The tests detect a burst when the fire
            // becomes active.
            burst.Splash.SetActive(false);
            burst.ThrowUp = Child("Fire", up);
            burst.ThrowUp.AddComponent<BoxCollider>();
            burst.ThrowUp.AddComponent<ThrowUp>();
            burst.ThrowUp.AddComponent<DamageOnCollid>();
            burst.ThrowUp.SetActive(false);
            go.SetActive(true);
            return lava;
        }

        /// <summary>
        /// A fire bar: a post with a renderer, the turning bar and its three flames (renderers)
        /// </summary>
        private static RollingFire BuildFireBar(out Transform flame)
        {
            GameObject post = Inactive("FireBar", new Vector3(5, 3, 0));
            post.AddComponent<Renderer>();
            GameObject bar = Child("Bar", post);
            bar.AddComponent<BoxCollider>();
            flame = null;
            // Three flames at local x 0, 0.5 and 1. The last one, the outermost, is returned
            // through 'flame'.
            for (int i = 0; i < 3; i++)
            {
                flame = Child("Flame" + i, bar).transform;
                flame.localPosition = new Vector3(0.5f * i, 0, 0);
                flame.gameObject.AddComponent<Renderer>();
            }
            // RollingFire is added after its flames, so they exist when it starts.
            RollingFire rolling = bar.AddComponent<RollingFire>();
            post.SetActive(true);
            return rolling;
        }

        /// <summary>
        /// A trigger of that kind (a trigger box collider), its fields set by setup
        /// </summary>
        private static Collider TriggerBox<T>(Vector3 position, System.Action<T> setup = null) where T : Component
        {
            GameObject go = Inactive(typeof(T).Name, position);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // Setup runs before activation, so the trigger's fields are set when it starts. The
            // collider is returned, and callers that need the component itself take it inside
            // setup.
            T trigger = go.AddComponent<T>();
            if (setup != null)
                setup(trigger);
            go.SetActive(true);
            return box;
        }

        #endregion
    }
}
