/*
 * Drives the player through a built level by scripting the engine loop. Each test calls Play to
 * build the first scene and a level with the player grounded. It then feeds input axes and keys or
 * sends contacts through LevelScene helpers, advances time with Run or single frames, and checks
 * the player's size, position and death, the camera and the SaveGame counters. The helpers build
 * game objects inactive, add their parts, then activate them so the components wake with
 * everything in place. Play and Goomba live in LevelPlay and are imported statically, so both read
 * like local calls.
 */
using UnityEngine;
using Skill.Framework;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests
{
    /// <summary>
    /// Playing a level (issue 6): the player in a level built as its scene holds it, moved by the
    /// input, growing, hurt and killed by what it touches (contacts sent as the physics engine would).
    /// </summary>
    public class PlayerTests : GameTest
    {
        #region Jobs

        [Fact]
        public void InputRightMovesPlayerAndCameraFollowsNeverBack()
        {
            LevelScene level = Play();
            EngineLoop.SetAxis("Horizontal", 1);
            // Two seconds of full right input, then half a second with none so the player comes to
            // rest before x is read; the camera must sit over it to three decimal places.
            Run(2);
            EngineLoop.SetAxis("Horizontal", 0);
            Run(0.5f);
            float x = level.Player.transform.position.x;
            Assert.True(x > 5, "moved to " + x);
            Assert.Equal(x, level.Camera.transform.position.x, 3);

            // Walking left for a second takes the player more than two units back while the camera
            // keeps the earlier x, so it follows only forward.
            EngineLoop.SetAxis("Horizontal", -1);
            Run(1);
            Assert.True(level.Player.transform.position.x < x - 2);
            Assert.Equal(x, level.Camera.transform.position.x, 3);
        }

        [Fact]
        public void JumpLeavesGroundAndLands()
        {
            LevelScene level = Play();
            // Space is held for 0.2 s and then released; the checks right after expect the player
            // airborne, still rising above y = 1.
            EngineLoop.Press(KeyCode.Space);
            Run(0.2f);
            EngineLoop.Release(KeyCode.Space);
            Assert.False(level.Player.IsGrounded);
            Assert.True(level.Player.IsJumping);
            Assert.True(level.Player.transform.position.y > 1);

            // Land steps frames until the player is back at GroundTop and then sends the ground
            // contact; 0.2 s later it must be grounded at exactly GroundTop.
            Land(level);
            Run(0.2f);
            Assert.True(level.Player.IsGrounded);
            Assert.False(level.Player.IsJumping);
            Assert.Equal(LevelScene.GroundTop, level.Player.transform.position.y);
        }

        [Fact]
        public void MushroomGrowsPlayer()
        {
            LevelScene level = Play();
            // The mushroom sits half a unit right of the player at the origin, close enough for a
            // side contact; reading the score first lets the test expect exactly
            // ScoreValues.PowerUp added.
            Mashroom mushroom = Item<Mashroom>("Mushroom", new Vector3(0.5f, 0, 0));
            long score = SaveGame.Score;

            level.HitFromSide(mushroom.GetComponent<Collider>());
            Run(1);

            Assert.Equal(PlayerSize.Big, level.Player.Size);
            Assert.Equal(level.Player.BigHeight, level.Player.Height);
            Assert.Equal(score + ScoreValues.PowerUp, SaveGame.Score);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // mushroom was consumed.
            Assert.True(mushroom == null);
            // Bodies is indexed by the PlayerSize value; growing must show the big body's skinned
            // mesh and hide the small one's.
            Assert.True(level.Player.Bodies[(int)PlayerSize.Big].SkinnedMesh.enabled);
            Assert.False(level.Player.Bodies[(int)PlayerSize.Small].SkinnedMesh.enabled);
        }

        [Fact]
        public void FlowerGivesFire()
        {
            LevelScene level = Play();
            // The prefab is set before the flower is touched, so the fire-ready player has
            // something to spawn.
            level.Player.FirePrefab = FireBallPrefab();
            SunFlower flower = Item<SunFlower>("Flower", new Vector3(0.5f, 0, 0));
            level.HitFromSide(flower.GetComponent<Collider>());
            Run(1);
            Assert.Equal(PlayerSize.BigFire, level.Player.Size);

            // The body's animation event throws the fireball; it kills the enemy it hits.
            Goomba goomba = Goomba(new Vector3(3, 0, 0));
            level.Player.Fire();
            // Fire is called directly, and a FireBall instance must exist at once among the
            // scene's objects.
            FireBall ball = Object.FindObjectOfType<FireBall>();
            Assert.NotNull(ball);
            Run(0.1f);
            Assert.True(ball.transform.position.x > 0.5f);
            // The contact is sent by hand, with the ball's position as the point and Vector3.left
            // as the normal, as if the physics engine reported it.
            LevelScene.Collide(ball.gameObject, goomba.GetComponent<Collider>(), ball.transform.position, Vector3.left);
            Assert.True(goomba.IsDead);
            Assert.True(ball.IsDestroyed);
        }

        [Fact]
        public void StarMakesPlayerInvincibleForInvincibleTime()
        {
            LevelScene level = Play();
            Star star = Item<Star>("Star", new Vector3(0.5f, 0, 0));
            // With two seconds of invincibility, the first goomba is touched at 1.5 + 0.3 = 1.8 s
            // and dies while the player lives. The second is touched at 1.8 + 0.5 + 0.3 = 2.6 s,
            // after the star has run out, and kills the small player.
            star.InvincibleTime = 2;
            level.HitFromSide(star.GetComponent<Collider>());
            // The star scores on pickup, with no frames run.
            Assert.Equal(ScoreValues.Star, SaveGame.LevelScore);

            Run(1.5f);
            Goomba first = Goomba(new Vector3(1, 0, 0));
            // The 0.3 s wait takes the fresh goomba past its first moment, in which it hurts
            // nobody.
            Run(0.3f);
            level.HitFromSide(first.GetComponent<Collider>());
            Assert.True(first.IsDead);
            Assert.False(level.Player.IsDead);

            Run(0.5f);
            Goomba second = Goomba(new Vector3(1, 0, 0));
            Run(0.3f);
            level.HitFromSide(second.GetComponent<Collider>());
            Assert.False(second.IsDead);
            Assert.True(level.Player.IsDead);
        }

        [Fact]
        public void MaterialEffectToAMiddleValueEndsAndGivesFrozenTimeBack()
        {
            LevelScene level = Play();
            // The changer goes on the first body. The call must freeze time at timeScale 0, and
            // within three seconds give it back as 1 and disable the changer.
            PlayerMaterialChanger changer = level.Player.Bodies[0].gameObject.AddComponent<PlayerMaterialChanger>();
            changer.Material = new Material((Shader)null);
            changer.ChangeMaterial(0.5f, 1, true, 0.7f);
            Assert.Equal(0, Time.timeScale);
            Run(3);
            Assert.Equal(1, Time.timeScale);
            Assert.False(changer.enabled);
        }

        [Fact]
        public void HitShrinksBigPlayerAndKillsSmallOne()
        {
            LevelScene level = Play();
            // Size is set directly rather than earned through a power-up.
            level.Player.Size = PlayerSize.Big;
            int lifes = SaveGame.Lifes;

            EnemyHit(level);
            // The first hit shrinks Big to Small; one second plus the full BlinkTime later, the
            // second hit finds no protection, kills the player and costs one life.
            Run(1);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            Assert.False(level.Player.IsDead);

            Run(level.Player.BlinkTime);
            EnemyHit(level);
            Assert.True(level.Player.IsDead);
            Assert.Equal(lifes - 1, SaveGame.Lifes);
        }

        [Fact]
        public void FallingBelowDeadHeightKillsAndTakesLife()
        {
            LevelScene level = Play();
            int lifes = SaveGame.Lifes;
            // Part ends the contact with the ground collider, so nothing holds the player up and
            // it falls below the dead height within two seconds.
            LevelScene.Part(level.Player.gameObject, level.Ground);
            Run(2);
            Assert.True(level.Player.IsDead);
            Assert.Equal(lifes - 1, SaveGame.Lifes);

            // After DeadTime the level loads again through the loading scene.
            Run(level.Player.DeadTime + 2);
            Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("world1-1", SceneLoadManager.NextScene);
        }

        [Fact]
        public void StompKillsEnemyScoresWithComboAndShowsPopup()
        {
            LevelScene level = Play();
            Goomba first = Goomba(new Vector3(0, 0, 0));
            Goomba second = Goomba(new Vector3(0.5f, 0, 0));
            // The jump comes first so that the stomps happen in the air, where the kill combo
            // counts up.
            Jump(level);

            level.Stomp(first.GetComponent<Collider>());
            Assert.True(first.IsDead);
            Assert.Equal(GameDatabase.Instance.Values.Goomba, SaveGame.LevelScore);
            Assert.Equal(GameDatabase.Instance.Values.Goomba.ToString(), Popup().text);
            // A stomp bounces the player, so it is still jumping.
            Assert.True(level.Player.IsJumping);

            level.Stomp(second.GetComponent<Collider>());
            // Combo traced: KillCombo starts at 1, so the first stomp scores Goomba × 1 and the
            // second Goomba × 2, for a level score of 3 × Goomba.
            Assert.Equal(3 * GameDatabase.Instance.Values.Goomba, SaveGame.LevelScore);
            Assert.Equal(2, SaveGame.GetEnemyCount(EnemyType.Goomba));
            Assert.False(level.Player.IsDead);
        }

        [Fact]
        public void SideHitOfEnemyHurtsPlayer()
        {
            LevelScene level = Play();
            level.Player.Size = PlayerSize.Big;
            Goomba goomba = Goomba(new Vector3(1, 0, 0));
            // The wait takes the goomba past its first moment, so the side contact counts.
            Run(0.3f);
            level.HitFromSide(goomba.GetComponent<Collider>());
            // A side contact leaves the goomba alive, and the Big player has shrunk once a second
            // has passed.
            Assert.False(goomba.IsDead);
            Run(1);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
        }

        #endregion

        #region Rules

        [Fact]
        public void ComboGrowsWithStompsInAirAndResetsOnLanding()
        {
            LevelScene level = Play();
            int goomba = GameDatabase.Instance.Values.Goomba;
            Jump(level);
            level.Stomp(Goomba(Vector3.zero).GetComponent<Collider>());
            // KillCombo starts at 1 and one stomp in the air raises it to 2.
            Assert.Equal(2, level.Player.KillCombo);

            Land(level);
            // Landing resets it to 1, so the stomp on the second jump again scores Goomba × 1 and
            // the level total is 2 × Goomba.
            Assert.Equal(1, level.Player.KillCombo);
            Jump(level);
            level.Stomp(Goomba(Vector3.zero).GetComponent<Collider>());
            Assert.Equal(2 * goomba, SaveGame.LevelScore);
        }

        [Fact]
        public void EnemyHurtsNeitherWhileBlinkingNorInItsFirstMoment()
        {
            LevelScene level = Play();
            level.Player.Size = PlayerSize.Big;
            EnemyHit(level);
            Run(1);
            // The second hit comes one second after the first, still inside BlinkTime, so the now
            // Small player survives it.
            EnemyHit(level);
            Assert.False(level.Player.IsDead);

            Run(level.Player.BlinkTime);
            Goomba goomba = Goomba(new Vector3(1, 0, 0));
            // Once blinking is over, a goomba touched the moment it appears cannot hurt; 0.3 s
            // later the same contact kills.
            level.HitFromSide(goomba.GetComponent<Collider>());
            Assert.False(level.Player.IsDead);
            Run(0.3f);
            level.HitFromSide(goomba.GetComponent<Collider>());
            Assert.True(level.Player.IsDead);
        }

        [Fact]
        public void BlueMushroomGrowsSmallToBigToBigFireThenSpendsNothing()
        {
            LevelScene level = Play();
            int mushrooms = SaveGame.Mushrooms;
            // Each HUD Mushroom call spends one stored mushroom and grows the player one step. At
            // BigFire the third call spends nothing, which leaves the store two lower.
            level.Hud.Mushroom();
            Run(1);
            Assert.Equal(PlayerSize.Big, level.Player.Size);
            level.Hud.Mushroom();
            Run(1);
            Assert.Equal(PlayerSize.BigFire, level.Player.Size);
            level.Hud.Mushroom();
            Assert.Equal(mushrooms - 2, SaveGame.Mushrooms);
        }

        [Fact]
        public void MushroomKindsEachDoTheirPart()
        {
            LevelScene level = Play();
            level.Player.Size = PlayerSize.Big;
            // Each Mashroom kind is tried on a Big player: a plain one keeps the size but scores
            // PowerUp. Each flag is set after the item is active but before the touch.
            level.HitFromSide(Item<Mashroom>("Red", new Vector3(0.5f, 0, 0)).GetComponent<Collider>());
            Assert.Equal(PlayerSize.Big, level.Player.Size);
            Assert.Equal(ScoreValues.PowerUp, SaveGame.LevelScore);

            int lifes = SaveGame.Lifes;
            Mashroom life = Item<Mashroom>("Green", new Vector3(0.5f, 0, 0));
            life.ExtraLife = true;
            level.HitFromSide(life.GetComponent<Collider>());
            Assert.Equal(lifes + 1, SaveGame.Lifes);

            int mushrooms = SaveGame.Mushrooms;
            Mashroom blue = Item<Mashroom>("Blue", new Vector3(0.5f, 0, 0));
            blue.ExtraMushroom = true;
            level.HitFromSide(blue.GetComponent<Collider>());
            Assert.Equal(mushrooms + 1, SaveGame.Mushrooms);

            Mashroom poison = Item<Mashroom>("Poison", new Vector3(0.5f, 0, 0));
            poison.Poison = true;
            // A Poison one shrinks the player to Small once a second has run.
            level.HitFromSide(poison.GetComponent<Collider>());
            Run(1);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
        }

        [Fact]
        public void OnlyBigFirePlayerThrowsFire()
        {
            LevelScene level = Play();
            level.Player.FirePrefab = FireBallPrefab();
            level.Player.Size = PlayerSize.Big;
            // Big without fire: Fire must spawn no FireBall, even with the prefab set.
            level.Player.Fire();
            Assert.Null(Object.FindObjectOfType<FireBall>());
        }

        [Fact]
        public void WallStopsPlayerUntilItParts()
        {
            LevelScene level = Play();
            GameObject wall = new GameObject("Wall", typeof(BoxCollider));
            wall.transform.position = new Vector3(1, 0, 0);
            // A bare box collider at x = 1; the side contact blocks right input, so x stays
            // exactly 0 until Part ends the contact and the player moves past 0.5.
            level.HitFromSide(wall.GetComponent<Collider>());
            EngineLoop.SetAxis("Horizontal", 1);
            Run(0.5f);
            Assert.Equal(0, level.Player.transform.position.x);

            LevelScene.Part(level.Player.gameObject, wall.GetComponent<Collider>());
            Run(0.5f);
            Assert.True(level.Player.transform.position.x > 0.5f);
        }

        [Fact]
        public void DeathWithoutLivesLeftEndsTheGame()
        {
            LevelScene level = Play();
            // With one life left, OnDamage on the Small player takes lives to 0; after DeadTime
            // and some margin the GameOver scene is active instead of Loading.
            SaveGame.MyInstance.Profile.Lifes = 1;
            level.Player.OnDamage();
            Assert.Equal(0, SaveGame.Lifes);
            Run(level.Player.DeadTime + 2);
            Assert.Equal("GameOver", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MetStompedAfterAnotherShellDiedLeavesLiveShell()
        {
            LevelScene level = Play();
            // The shell prefab is registered once and reused for both Mets.
            GameObject shellPrefab = MetShellPrefab();
            Jump(level);
            level.Stomp(Met(Vector3.zero, shellPrefab).GetComponent<Collider>());
            MetShell first = Object.FindObjectOfType<MetShell>();
            // A fireball made on the spot, with no prefab, kills the first shell; one frame lets
            // Unity carry out the deferred destroy.
            GameObject ball = new GameObject("FireBall", typeof(SphereCollider), typeof(FireBall));
            LevelScene.Collide(ball, first.GetComponent<Collider>(), first.transform.position, Vector3.left);
            EngineLoop.Frame();
            Assert.True(first == null);

            // A second Met stomped after the first shell is gone must still leave a live shell
            // with its collider on, and a side kick 0.3 s later sets it moving.
            level.Stomp(Met(Vector3.zero, shellPrefab).GetComponent<Collider>());
            MetShell shell = Object.FindObjectOfType<MetShell>();
            Assert.False(shell.IsDead);
            Assert.True(shell.GetComponent<Collider>().enabled);
            Run(0.3f);
            level.HitFromSide(shell.GetComponent<Collider>());
            Assert.True(shell.IsMoving);
        }

        [Fact]
        public void HeldJumpRisesHigherThanTap()
        {
            LevelScene level = Play();
            EngineLoop.Press(KeyCode.Space);
            // A tap is Space held for a single frame. Peak records its highest y; afterwards Space
            // is kept down through the whole rise and must peak more than a unit higher.
            EngineLoop.Frame();
            EngineLoop.Release(KeyCode.Space);
            float tap = Peak(level);
            Land(level);
            Run(0.1f);

            EngineLoop.Press(KeyCode.Space);
            Assert.True(Peak(level) > tap + 1);
        }

        [Fact]
        public void PausedGameHoldsPlayerAndTimer()
        {
            LevelScene level = Play();
            float left = level.Timer.TimeLeft;
            // While the game is paused, right input and leaving the ground must change neither the
            // position, still the origin, nor the timer.
            Global.IsGamePaused = true;
            EngineLoop.SetAxis("Horizontal", 1);
            LevelScene.Part(level.Player.gameObject, level.Ground);
            Run(1);
            Assert.Equal(Vector3.zero, level.Player.transform.position);
            Assert.Equal(left, level.Timer.TimeLeft);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Jump and rise for a moment
        /// </summary>
        private static void Jump(LevelScene level)
        {
            // Space is held for 0.1 s, enough to leave the ground. Releasing it keeps later frames
            // from lengthening the rise, which a held key does.
            EngineLoop.Press(KeyCode.Space);
            Run(0.1f);
            EngineLoop.Release(KeyCode.Space);
        }

        /// <summary>
        /// Frames until the falling player reaches the ground, which it then touches
        /// </summary>
        private static void Land(LevelScene level)
        {
            // Capped at 600 frames, so a player that never comes down ends the loop instead of
            // hanging the test; StandOnGround then sends the ground contact by hand.
            for (int i = 0; i < 600 && level.Player.transform.position.y > LevelScene.GroundTop; i++)
                EngineLoop.Frame();
            level.StandOnGround();
        }

        /// <summary>
        /// Frames until the jumping player starts to fall; its highest point
        /// </summary>
        private static float Peak(LevelScene level)
        {
            // Starts at 0 and stores y before each frame, stopping once y drops below the stored
            // value (cap 300 frames). Heights 0.5, 1.2, 1.6, 1.5 return 1.6. A player starting
            // below 0 returns 0 with no frames run.
            float top = 0;
            for (int i = 0; i < 300 && level.Player.transform.position.y >= top; i++)
            {
                top = level.Player.transform.position.y;
                EngineLoop.Frame();
            }
            return top;
        }

        /// <summary>
        /// An enemy's attack hits the player (as FlyFish and TogezoBall report it)
        /// </summary>
        private static void EnemyHit(LevelScene level)
        {
            // The sender and the collider are null; HitType.Collision with HitSource.Enemy goes
            // straight to the player's event, so no enemy object is needed.
            level.Player.Events.RaiseHit(null, new HitEventArgs(null, HitType.Collision, HitSource.Enemy, null));
        }

        /// <summary>
        /// A power-up out of its box
        /// </summary>
        private static T Item<T>(string name, Vector3 position) where T : Component
        {
            // The object is built inactive, so the item's component wakes only after its collider,
            // its rigidbody and a child SkinnedMeshRenderer exist.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            new GameObject("Mesh").AddComponent<SkinnedMeshRenderer>().transform.SetParent(go.transform);
            T item = go.AddComponent<T>();
            go.SetActive(true);
            return item;
        }

        /// <summary>
        /// A Met as a level holds it, that leaves a shell of the prefab when stomped
        /// </summary>
        private static Met Met(Vector3 position, GameObject shellPrefab)
        {
            // The Enemy tag, the enemy layer, the parts and ShellPrefab are all set before
            // activation, so the Met wakes fully configured.
            GameObject go = new GameObject("Met");
            go.SetActive(false);
            go.tag = "Enemy";
            go.layer = Layers.EnemyLayer;
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<Animator>();
            Met met = go.AddComponent<Met>();
            met.ShellPrefab = shellPrefab;
            go.SetActive(true);
            return met;
        }

        private static GameObject MetShellPrefab()
        {
            GameObject prefab = new GameObject("MetShell");
            // The prefab is a live scene object; registering it under this path makes it loadable
            // there, and the components added afterwards belong to the same object.
            EngineLoop.SetResource("Tests/MetShell", prefab);
            prefab.tag = "Enemy";
            prefab.layer = Layers.EnemyLayer;
            prefab.AddComponent<BoxCollider>();
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<Animator>();
            prefab.AddComponent<SkinnedMeshRenderer>();
            prefab.AddComponent<MetShell>();
            prefab.AddComponent<EnemyStayRedirect>();
            return prefab;
        }

        private static GameObject FireBallPrefab()
        {
            GameObject prefab = new GameObject("FireBall");
            // Registered the same way, so the player can load the fireball by this path.
            EngineLoop.SetResource("Tests/FireBall", prefab);
            prefab.AddComponent<SphereCollider>();
            prefab.AddComponent<FireBall>();
            return prefab;
        }

        /// <summary>
        /// The last score popup shown
        /// </summary>
        private static TextMesh Popup()
        {
            // Keeps the last TextMesh the search returns; null when none exists.
            TextMesh last = null;
            foreach (TextMesh mesh in Object.FindObjectsOfType<TextMesh>())
                last = mesh;
            return last;
        }

        #endregion
    }

    /// <summary>
    /// What the tests of a level played (issue 6) share
    /// </summary>
    internal static class LevelPlay
    {
        /// <summary>
        /// The level, the player standing on its ground
        /// </summary>
        public static LevelScene Play()
        {
            // Builds the first scene and then the level. A 0.1 s step before and after
            // StandOnGround lets the level start and the ground contact take hold.
            Program.BuildFirstScene();
            LevelScene level = LevelScene.Build();
            EngineLoop.Step(0.1f);
            level.StandOnGround();
            EngineLoop.Step(0.1f);
            return level;
        }

        /// <summary>
        /// A Goomba as a level holds it
        /// </summary>
        public static Goomba Goomba(Vector3 position)
        {
            // Built inactive like the items; DelayDead and the other parts exist before Goomba
            // wakes.
            GameObject go = new GameObject("Goomba");
            go.SetActive(false);
            go.tag = "Enemy";
            go.layer = Layers.EnemyLayer;
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<Animator>();
            go.AddComponent<DelayDead>();
            Goomba goomba = go.AddComponent<Goomba>();
            go.SetActive(true);
            return goomba;
        }
    }
}
