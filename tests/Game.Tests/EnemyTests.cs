/*
 * Drives enemies in a level through frames and simulated contacts, and checks their movement,
 * scoring and deaths. Level builds the first scene and a LevelScene with fixed random draws. Play
 * advances EngineLoop frames and puts the player back on the ground, so Level must run first.
 * Body, Make and Prefab assemble enemy objects from parts, which stay inactive until complete or
 * are registered as resources under "Tests/". Touch and Fireball send collisions through
 * LevelScene.Collide, and AnimationEvent calls clip methods by reflection. Assertions read
 * positions, facing, animator bools, SaveGame scores and whether objects were destroyed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>
    /// Issue 8: enemies in a level (built as its scene holds them, collisions sent as the physics
    /// engine would), launchers, respawns, the Bros' tree, the castle. Animation events are called
    /// as the Animator would; a state its controller would enter is played.
    /// </summary>
    public class EnemyTests : GameTest
    {
        /// <summary>
        /// Play reads it for StandOnGround, so Level must run before any Play, Await, BrosFrame or
        /// Fight.
        /// </summary>
        private LevelScene _Level;

        /// <summary>
        /// The level with the player standing at x 0
        /// </summary>
        private LevelScene Level(string levelName = null)
        {
            Random.InitState(1); // the same draws whatever ran before
            BuildFirstScene();
            // With no name, ContinueLevel keeps whatever it already holds, and LevelScene.Build
            // uses that.
            if (levelName != null) SaveGame.ContinueLevel = levelName;
            _Level = LevelScene.Build();
            // A tenth of a second lets the built level start before the player is stood on the
            // ground.
            Run(0.1f);
            _Level.StandOnGround();
            return _Level;
        }

        /// <summary>
        /// Run frames; the ground holds the player up (as the physics engine would)
        /// </summary>
        private void Play(float seconds)
        {
            // Steps by FrameTime from 0, so Play(EngineLoop.FrameTime) runs exactly one frame and
            // longer spans run about seconds / FrameTime frames.
            for (float t = 0; t < seconds; t += EngineLoop.FrameTime)
            {
                EngineLoop.Frame();
                Player p = Player.Instance;
                // Only a living, airborne player at or below the ground top is set back, so jumps
                // above the ground and a dead player's fall are left alone.
                if (p != null && !p.IsDead && !p.IsGrounded && p.transform.position.y <= LevelScene.GroundTop)
                    _Level.StandOnGround();
            }
        }

        /// <summary>
        /// Run frames until an object of T shows up
        /// </summary>
        private T Await<T>(float seconds) where T : Object
        {
            T found = null;
            // Stops at the first frame the object exists; if none appears in time, the assertion
            // fails the test instead of returning null.
            for (float t = 0; t < seconds && found == null; t += EngineLoop.FrameTime)
            {
                Play(EngineLoop.FrameTime);
                found = Object.FindObjectOfType<T>();
            }
            Assert.NotNull(found);
            return found;
        }

        /// <summary>
        /// An enemy as a level holds it (inactive, or a prefab): tagged, collider (first part or a box), body, animator, mesh
        /// </summary>
        private static GameObject Body(string name, float x, float y, bool prefab, Type[] parts)
        {
            GameObject go = new GameObject(name);
            // A prefab is registered under "Tests/" plus its name for code that loads it by path.
            // A scene enemy is kept inactive so its components do not start before all of them are
            // added.
            if (prefab) EngineLoop.SetResource("Tests/" + name, go); else go.SetActive(false);
            go.tag = "Enemy";
            go.layer = Layers.EnemyLayer;
            go.transform.position = new Vector3(x, y, 0);
            // The collider comes first: the first part when that is a Collider type (such as
            // CapsuleCollider for the Octopus), otherwise a BoxCollider.
            go.AddComponent(parts.Length > 0 && typeof(Collider).IsAssignableFrom(parts[0]) ? parts[0] : typeof(BoxCollider));
            go.AddComponent<Rigidbody>();
            go.AddComponent<Animator>();
            Point("Mesh", go.transform, 0, 0).gameObject.AddComponent<SkinnedMeshRenderer>();
            // Types already on the object, like the collider just added, are skipped, so no part
            // is added twice.
            foreach (Type t in parts)
                if (go.GetComponent(t) == null) go.AddComponent(t);
            return go;
        }

        private static T Make<T>(string name, float x, float y, params Type[] parts) where T : Component
        {
            GameObject go = Body(name, x, y, false, parts);
            // When T is one of the parts it already exists, and that instance is returned rather
            // than a second one.
            T c = go.GetComponent<T>() != null ? go.GetComponent<T>() : go.AddComponent<T>();
            // Activated last, so the enemy wakes with every part and the child mesh in place.
            go.SetActive(true);
            return c;
        }

        private static T Prefab<T>(string name, params Type[] parts) where T : Component
        {
            return Body(name, 0, 0, true, parts).AddComponent<T>();
        }

        private static Transform Point(string name, Component parent, float x, float y)
        {
            Transform t = new GameObject(name).transform;
            // worldPositionStays false makes the position local: Point("Hand", bros, 0.3f, 1.2f)
            // lies 0.3 right of and 1.2 above the Bros.
            t.SetParent(parent.transform, false);
            t.localPosition = new Vector3(x, y, 0);
            return t;
        }

        /// <summary>
        /// Widens a (min, max) pair to include value: from (99, -99) a first value 2 gives (2, 2),
        /// then 3.7 gives (2, 3.7).
        /// </summary>
        private static Vector2 Span(Vector2 span, float value) { return new Vector2(Mathf.Min(span.x, value), Mathf.Max(span.y, value)); }

        private static Collider C(Component c) { return c.GetComponent<Collider>(); }

        private static T[] All<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

        /// <summary>
        /// The score now plus an enemy's value at the player's kill combo
        /// </summary>
        private static long Combo(Func<EntityValues, int> value, int factor = 1)
        {
            // Read before the kill, so KillCombo is the combo the kill is scored at. factor lets
            // one expectation cover several kills: the two Goomba stomps in a row are expected to
            // add three times the value.
            return SaveGame.Score + value(GameDatabase.Instance.Values) * Player.Instance.KillCombo * factor;
        }

        private static Collider Wall(float x)
        {
            GameObject go = new GameObject("Wall");
            go.layer = Layers.WallLayer;
            go.tag = "Wall";
            // A unit box at height 0.5, on the wall layer and tagged "Wall".
            go.transform.position = new Vector3(x, 0.5f, 0);
            return go.AddComponent<BoxCollider>();
        }

        /// <summary>
        /// a touches b, b on the side the normal comes from (the normal points to a)
        /// </summary>
        private static void Touch(Component a, Component b, Vector3 normal)
        {
            // The contact point lies half a unit from a, against the normal. For Touch(a, Wall(5),
            // Vector3.right) with a near x 5.5, the point is at 5.0, on the wall, and the normal
            // puts the wall on a's left.
            LevelScene.Collide(a.gameObject, C(b), a.transform.position - normal * 0.5f, normal);
        }

        /// <summary>
        /// The player (made BigFire) throws a fireball that hits the enemy
        /// </summary>
        private static void Fireball(Component enemy)
        {
            Player player = Player.Instance;
            // Made once and kept on the player, so later calls in the same test reuse the prefab
            // and its registration.
            if (player.FirePrefab == null)
            {
                player.FirePrefab = new GameObject("FireBall");
                EngineLoop.SetResource("Tests/FireBall", player.FirePrefab);
                player.FirePrefab.AddComponent<SphereCollider>();
                player.FirePrefab.AddComponent<FireBall>();
            }
            player.Size = PlayerSize.BigFire;
            player.Fire();
            // The last FireBall found is taken as the one Fire just made.
            FireBall ball = All<FireBall>()[All<FireBall>().Length - 1];
            // The normal points from the enemy to the ball: an enemy on the ball's right gives
            // Vector3.left.
            Touch(ball, enemy, enemy.transform.position.x > ball.transform.position.x ? Vector3.left : Vector3.right);
        }

        /// <summary>
        /// An event of the enemy's animation clip calls its method, as the Animator would
        /// </summary>
        private static void AnimationEvent(Component c, string method, params object[] args)
        {
            // Looked up by name among public and non-public instance methods; a wrong name leaves
            // GetMethod null, Invoke throws and the test fails.
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(c, args);
        }

        [Fact]
        public void GoombaWalksTurnsAtWallsAndEnemiesAndDiesByStompFireballAndStar()
        {
            LevelScene level = Level();
            Goomba a = Make<Goomba>("Goomba", 6, 0, typeof(DelayDead), typeof(Kill));
            Goomba b = Make<Goomba>("Goomba", 8, 0, typeof(DelayDead), typeof(Kill));
            // Both start walking left; half a second takes a from 6 to about 5.5, about one unit
            // per second.
            Play(0.5f);
            Assert.Equal(5.5f, a.transform.position.x, 1);
            Assert.Equal(-1, a.FaceDirectionX);
            // A normal right puts the wall at 5 on a's left; a turns to walk right and passes 5.6
            // within half a second.
            Touch(a, Wall(5), Vector3.right);
            Play(0.5f);
            Assert.Equal(1, a.FaceDirectionX);
            Assert.True(a.transform.position.x > 5.6f);
            // A normal left puts b on a's right: they meet head on and each turns away from the
            // other.
            Touch(a, b, Vector3.left);
            Play(0.3f);
            Assert.Equal(-1, a.FaceDirectionX);
            Assert.Equal(1, b.FaceDirectionX);

            // stomps score with the combo (the player does not land between them)
            long score = Combo(v => v.Goomba, 3);
            level.Stomp(C(a));
            level.Stomp(C(b));
            Assert.True(a.IsDead && b.IsDead);
            Assert.Equal(score, SaveGame.Score);
            Assert.Equal(2, SaveGame.GetEnemyCount(EnemyType.Goomba));
            // DelayDead removes the stomped Goombas within 1.1 s; Unity's == reports a destroyed
            // object as null.
            Play(1.1f);
            Assert.True(a == null && b == null);

            // Fresh Goombas near the player at x 0: c for the fireball, d for the star.
            Goomba c = Make<Goomba>("Goomba", 3, 0, typeof(DelayDead), typeof(Kill));
            Goomba d = Make<Goomba>("Goomba", 2, 0, typeof(DelayDead), typeof(Kill));
            score = Combo(v => v.Goomba);
            Fireball(c);
            // A fireball death is expected to switch on the Goomba's Kill part.
            Assert.True(c.IsDead && c.GetComponent<Kill>().enabled);
            Assert.Equal(score, SaveGame.Score);

            // A star item: a Rigidbody, a sphere collider, a child mesh and the Star part.
            GameObject star = new GameObject("Star");
            star.AddComponent<Rigidbody>();
            star.AddComponent<SphereCollider>();
            Point("Mesh", star.transform, 0, 0).gameObject.AddComponent<SkinnedMeshRenderer>();
            star.AddComponent<Star>();
            // The player takes the star through its trigger. 0.3 s later a side hit on d kills d,
            // leaves the player alive and scores as one kill.
            level.EnterTrigger(C(star.transform));
            Play(0.3f);
            score = Combo(v => v.Goomba);
            level.HitFromSide(C(d));
            Assert.True(d.IsDead);
            Assert.False(level.Player.IsDead);
            Assert.Equal(score, SaveGame.Score);
        }

        [Fact]
        public void TurtleLeavesAShellThatIsKickedKillsInAChainTurnsAtWallsStopsAndRevives()
        {
            LevelScene level = Level();
            // The prefabs chain: a stomped Turtle spawns ShellPrefab, the shell revives into
            // TurtlePrefab after Revival seconds (2 here), and a turtle killed by fire leaves
            // DeadPrefab.
            TurtleShell shellPrefab = Prefab<TurtleShell>("TurtleShell", typeof(EnemyStayRedirect), typeof(SkinnedMeshRenderer));
            Turtle turtlePrefab = Prefab<Turtle>("Turtle", typeof(TurtleAnimator), typeof(EnemyStayRedirect));
            shellPrefab.TurtlePrefab = turtlePrefab.gameObject;
            shellPrefab.Speed = 10;
            shellPrefab.Revival = 2;
            turtlePrefab.DeadPrefab = Prefab<Kill>("TurtleDead").gameObject;
            Turtle turtle = Make<Turtle>("Turtle", 4, 0, typeof(TurtleAnimator), typeof(EnemyStayRedirect));
            // Set after activation; it is only needed once the turtle is stomped.
            turtle.ShellPrefab = shellPrefab.gameObject;
            Play(0.5f);
            Assert.Equal(3.5f, turtle.transform.position.x, 1);

            // A stomp on a turtle scores the Head value alone, without the combo.
            long score = SaveGame.Score + GameDatabase.Instance.Values.Head;
            level.Stomp(C(turtle));
            Play(0.1f);
            Assert.True(turtle == null);
            // The shell appears where the turtle stood, about x 3.5, and stays still until kicked.
            TurtleShell shell = Object.FindObjectOfType<TurtleShell>();
            Assert.False(shell.IsMoving);
            Assert.Equal(3.5f, shell.transform.position.x, 1);
            Assert.Equal(score, SaveGame.Score);

            // kicked from its left (the shell gets the contact first): slides right for 300 + 100
            // per combo, kills enemies in its way for 500, then 700
            Goomba a = Make<Goomba>("Goomba", 5, 0, typeof(DelayDead));
            Goomba b = Make<Goomba>("Goomba", 6, 0, typeof(DelayDead));
            score = SaveGame.Score + GameDatabase.Instance.Values.PushTurtleShell + 100 * level.Player.KillCombo;
            // The shell is a and the player b, with the normal right: the player is on the shell's
            // left, so the shell slides right at Speed 10.
            LevelScene.Collide(shell.gameObject, C(level.Player), shell.transform.position, Vector3.right);
            Assert.True(shell.IsMoving);
            Assert.Equal(score, SaveGame.Score);
            Play(0.2f);
            Assert.Equal(1, shell.FaceDirectionX);
            Assert.True(shell.transform.position.x > 3.6f);
            // A normal left puts each Goomba on the shell's right, in its path.
            Touch(shell, a, Vector3.left);
            Touch(shell, b, Vector3.left);
            Assert.True(a.IsDead && b.IsDead);
            Assert.Equal(score + 500 + 700, SaveGame.Score);

            // A wall at 7 on its right turns the shell; a tenth of a second later x has fallen, so
            // it slides left.
            Touch(shell, Wall(7), Vector3.left);
            Play(0.3f);
            Assert.Equal(-1, shell.FaceDirectionX);
            float x = shell.transform.position.x;
            Play(0.1f);
            Assert.True(shell.transform.position.x < x);

            // stomped while sliding it stops, and revives into a Turtle after its time
            level.Stomp(C(shell));
            Assert.False(shell.IsMoving);
            x = shell.transform.position.x;
            // Revival is 2 s: the shell is still there after 1.8 s and gone by 2.2 s, with a
            // Turtle within half a unit of where it stopped.
            Play(1.8f);
            Assert.False(shell == null);
            Play(0.4f);
            Assert.True(shell == null);
            Turtle revived = Object.FindObjectOfType<Turtle>();
            Assert.InRange(revived.transform.position.x, x - 0.5f, x + 0.5f);

            // a fireball kills it: the turtle's score, and a dead turtle thrown off
            score = Combo(v => v.Turtle);
            Fireball(revived);
            Assert.Equal(score, SaveGame.Score);
            Assert.True(Object.FindObjectOfType<Kill>().enabled);
        }

        [Fact]
        public void FlyingAndJumpingTurtlesMoveAsTheirClassSaysAndStompedDropAWalkingTurtle()
        {
            LevelScene level = Level();
            GameObject walker = Prefab<Turtle>("Turtle", typeof(TurtleAnimator), typeof(EnemyStayRedirect)).gameObject;
            // Starts: TurtleFly at y 2, TurtleFlyHorizontal at x 6, JumpingTurtle at (12, 1) and
            // FlyTurtle at x 16 on the ground; the spans below are measured from these.
            TurtleFly up = Make<TurtleFly>("TurtleFly", 3, 2);
            up.UpSmoothing = up.DownSmoothing = up.SpeedSmoothing = new Skill.Framework.SmoothingParameters();
            TurtleFlyHorizontal across = Make<TurtleFlyHorizontal>("TurtleFlyHorizontal", 6, 2);
            across.Width = 3;
            JumpingTurtle jumper = Make<JumpingTurtle>("JumpingTurtle", 12, 1);
            jumper.SpeedSmoothing = new Skill.Framework.SmoothingParameters();
            jumper.Speed = 5;
            FlyTurtle flyer = Make<FlyTurtle>("FlyTurtle", 16, 0, typeof(TurtleAnimator), typeof(EnemyStayRedirect), typeof(GravityMover));
            flyer.ShellPrefab = Prefab<TurtleShell>("TurtleShell", typeof(EnemyStayRedirect), typeof(SkinnedMeshRenderer)).gameObject;
            flyer.GetComponent<GravityMover>().Speed = 5;
            up.TurtlePrefab = across.TurtlePrefab = jumper.TurtlePrefab = walker;

            // none = (99, -99) makes the first Span set both ends to the value.
            Vector2 none = new Vector2(99, -99), upY = none, acrossX = none, jumperY = none, flyerY = none; // (min, max)
            for (int i = 0; i < 100; i++)
            {
                // Plain frames, not Play, so nothing sets these turtles on the ground but the
                // contacts below.
                EngineLoop.Frame();
                upY = Span(upY, up.transform.position.y);
                acrossX = Span(acrossX, across.transform.position.x);
                flyerY = Span(flyerY, flyer.transform.position.y);
                // The jumper's span counts only after frame 30, when it is reset at its landing,
                // so its first fall is left out.
                if (i > 30) jumperY = Span(jumperY, jumper.transform.position.y);
                // Once the flyer has risen over 0.5, every frame it spends below 0 sends it a
                // ground contact.
                if (flyerY.y > 0.5f && flyer.transform.position.y < 0)
                    Touch(flyer, level.Ground, Vector3.up); // lands: its arc ends
                if (i == 30)
                {
                    // falling at first, the jumper lands and jumps again
                    Assert.True(jumper.transform.position.y < 0);
                    Touch(jumper, level.Ground, Vector3.up);
                    jumperY = Span(none, jumper.transform.position.y);
                }
            }
            // TurtleFly passes 3.6 and goes below 2.4. With Width 3, TurtleFlyHorizontal reaches
            // past 8.6 and back below 6.4. The jumper bounces over 0.5 and ends left of 11, and
            // the flyer rises over 0.5 and ends left of 15.
            Assert.True(upY.y > 3.6f && upY.x < 2.4f, "TurtleFly " + upY);
            Assert.True(acrossX.y > 8.6f && acrossX.x < 6.4f, "TurtleFlyHorizontal " + acrossX);
            Assert.True(jumperY.y - jumperY.x > 0.5f && jumper.transform.position.x < 11);
            Assert.True(flyerY.y > 0.5f && flyer.transform.position.x < 15);

            // stomped, each drops a walking turtle for twice a turtle's score
            foreach (Enemy e in new Enemy[] { up, across, jumper })
            {
                long score = Combo(v => v.Turtle, 2);
                level.Stomp(C(e));
                Assert.Equal(score, SaveGame.Score);
            }
            Play(0.1f);
            Assert.True(up == null && across == null && jumper == null);
            // Three Turtles beyond the one other found: one walking Turtle from each stomp.
            Assert.Equal(3, All<Turtle>().Length - 1);

            // the flying turtle's first stomp only brings it down; landed it walks; the next leaves a shell
            Vector3 landed = flyer.transform.position;
            // Landed, it stays put: 0.2 s later its position has not changed.
            Play(0.2f);
            Assert.Equal(landed, flyer.transform.position);
            level.Stomp(C(flyer));
            Assert.False(flyer.IsDead);
            flyer.GetComponent<Animator>().Play("Walk"); // as its controller does on Walk
            Play(0.5f);
            // Walking in the played state, it goes left more than 0.3 in half a second.
            Assert.True(flyer.transform.position.x < landed.x - 0.3f);
            level.Stomp(C(flyer));
            Play(0.1f);
            Assert.True(flyer == null);
            Assert.NotNull(Object.FindObjectOfType<TurtleShell>());
        }

        [Fact]
        public void MetStompedLeavesAShellThatRevivesIntoAMetAfterItsTime()
        {
            LevelScene level = Level();
            MetShell shellPrefab = Prefab<MetShell>("MetShell", typeof(EnemyStayRedirect), typeof(SkinnedMeshRenderer));
            shellPrefab.MetPrefab = Prefab<Met>("Met").gameObject;
            // Revival is 1 s: the shell stays 0.9 s after the stomp and is gone after 1.1 s, with
            // a living Met, its collider on, in its place.
            shellPrefab.Revival = 1;
            Met met = Make<Met>("Met", 4, 0);
            met.ShellPrefab = shellPrefab.gameObject;
            Play(0.5f);
            // The Met walks left like the Goomba, from 4 to about 3.5 in half a second.
            Assert.Equal(3.5f, met.transform.position.x, 1);
            long score = SaveGame.Score + GameDatabase.Instance.Values.Head;
            level.Stomp(C(met));
            Assert.Equal(score, SaveGame.Score);
            Play(0.1f);
            MetShell shell = Object.FindObjectOfType<MetShell>();
            // The stomped Met is replaced by a still, living shell.
            Assert.False(shell.IsMoving || shell.IsDead || met != null);
            Play(0.8f);
            Assert.False(shell == null);
            Play(0.2f);
            Assert.True(shell == null);
            met = Object.FindObjectOfType<Met>();
            Assert.True(!met.IsDead && C(met).enabled);
        }

        /// <summary>
        /// A launcher in a block (the block's collider is its parent's)
        /// </summary>
        private static KillerLauncher Launcher(float x, GameObject bullet)
        {
            // Inactive until the launcher has its bullet and spawn point, so both are set when it
            // wakes.
            GameObject block = new GameObject("Block");
            block.SetActive(false);
            block.transform.position = new Vector3(x, 0.5f, 0);
            block.AddComponent<BoxCollider>();
            Transform gun = Point("Launcher", block.transform, 0, 0);
            gun.gameObject.AddComponent<Animator>();
            KillerLauncher launcher = gun.gameObject.AddComponent<KillerLauncher>();
            launcher.BulletPrefab = bullet;
            // The spawn point is at the block's center, a sibling of the launcher.
            launcher.SpawnPosition = Point("Spawn", block.transform, 0, 0);
            block.SetActive(true);
            return launcher;
        }

        [Fact]
        public void KillerLaunchersFireAtAPlayerAfarOnlyAndKillersFlyStraightThroughAll()
        {
            LevelScene level = Level();
            GameObject bullet = Prefab<KillerSelf>("KillerSelf", typeof(CapsuleCollider), typeof(Kill)).gameObject;
            // One launcher 12 units from the player at x 0 and one 3 away; only the far one is
            // expected to fire.
            KillerLauncher far = Launcher(12, bullet);
            KillerLauncher near = Launcher(3, bullet);
            Play(6);
            Killer[] killers = All<Killer>();
            Assert.NotEmpty(killers);
            // Every killer came from the far launcher: after 6 s each faces left and lies between
            // 5.5 and 12.
            foreach (Killer k in killers)
                Assert.True(k.FaceDirectionX == -1 && k.transform.position.x < 12 && k.transform.position.x > 5.5f);
            Assert.True(far.GetComponent<Animator>().GetBool("Fire"));
            Assert.False(near.GetComponent<Animator>().GetBool("Fire"));
            Killer killer = killers[0];
            Assert.Equal(-2, killer.transform.position.z); // behind the block after its delay
            float x = killer.transform.position.x;
            // A Goomba half a unit ahead and a wall one unit ahead. After both contacts the killer
            // keeps going left, about 0.5 in 0.5 s.
            Goomba goomba = Make<Goomba>("Goomba", x - 0.5f, 0);
            Touch(killer, goomba, Vector3.left);
            Touch(killer, Wall(x - 1), Vector3.left);
            Play(0.5f);
            Assert.Equal(-1, killer.FaceDirectionX);
            Assert.Equal(x - 0.5f, killer.transform.position.x, 1);
            // Having passed the Goomba, the killer's and the Goomba's colliders ignore each other
            // in the physics engine.
            Assert.True(Physics.GetIgnoreCollision(C(killer), C(goomba)));

            long score = Combo(v => v.Killer);
            level.Stomp(C(killer));
            Assert.True(killer.IsDead);
            Assert.Equal(score, SaveGame.Score);

            // the sky launcher sends them from the screen's right edge at about the player's height
            Object.Destroy(far.gameObject);
            // A frame lets the Destroy take effect before the killers are listed and removed, so
            // the next Killer found comes from the sky launcher.
            Play(0.02f);
            foreach (Killer k in All<Killer>()) Object.Destroy(k.gameObject);
            KillerSkyLauncher sky = new GameObject("KillerSkyLauncher").AddComponent<KillerSkyLauncher>();
            // The player at x 0 lies within 10 of the sky launcher at x 5.
            sky.transform.position = new Vector3(5, -2, 0);
            sky.Range = 10;
            sky.Bullets = new[] { bullet };
            Play(0.02f);
            killer = Await<Killer>(6);
            // One unit past the camera's right edge, compared in whole units (precision 0).
            Assert.Equal(level.Camera.transform.position.x + level.Camera.FrustumHalfWidth + 1, killer.transform.position.x, 0);
            Assert.InRange(killer.transform.position.y, -1, 0);
        }

        [Fact]
        public void KillerLauncherLeftOfThePlayerFiresRightEveryTime()
        {
            LevelScene level = Level();
            // Six units left of the player, farther than the launcher at 3 that did not fire.
            Launcher(-6, Prefab<KillerSelf>("KillerSelf", typeof(CapsuleCollider), typeof(Kill)).gameObject);
            // Two shots, so the direction is checked again after the first killer has gone.
            for (int shot = 0; shot < 2; shot++)
            {
                Killer killer = Await<Killer>(12);
                Play(0.1f);
                // Checked a tenth of a second after the killer appears.
                Assert.True(1 == killer.FaceDirectionX, "shot " + shot);
                level.Stomp(C(killer));
                Play(2); // thrown off, it falls out of the level
                Assert.True(killer == null);
            }
        }

        /// <summary>
        /// A flower in a pipe (the pipe 2 high at x)
        /// </summary>
        private static PipeFlower Flower(float x)
        {
            GameObject pipe = new GameObject("Pipe");
            pipe.tag = "Pipe";
            pipe.layer = Layers.WallLayer;
            pipe.transform.position = new Vector3(x, 0, 0);
            // A 2 by 2 box centered on the flower's start, so the pipe spans y -1 to 1.
            pipe.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            PipeFlower flower = Make<PipeFlower>("PipeFlower", x, 0);
            flower.Pipe = pipe.transform;
            return flower;
        }

        [Fact]
        public void PipeFlowerComesOutAndGoesInWhileThePlayerIsAwayAndStaysInNearIt()
        {
            Level();
            // One pipe 8 from the player and one 2 away.
            PipeFlower far = Flower(8);
            PipeFlower near = Flower(2);
            Play(0.5f);
            // After half a second the far flower is out: risen to y 2, its animator's Out set and
            // its collider on. The near flower stays in with its collider off.
            Assert.Equal(2, far.transform.position.y);
            Assert.True(far.GetComponent<Animator>().GetBool("Out") && C(far).enabled);
            Assert.False(near.GetComponent<Animator>().GetBool("Out") || C(near).enabled);
            // Three seconds later the far flower is back in, and a second after that it is out
            // again.
            Play(3);
            Assert.False(far.GetComponent<Animator>().GetBool("Out") || C(far).enabled);
            Play(1);
            Assert.True(far.GetComponent<Animator>().GetBool("Out"));
            Assert.False(near.GetComponent<Animator>().GetBool("Out"));

            // A fireball kill scores the PipeFlower value alone, without the combo.
            long score = SaveGame.Score + GameDatabase.Instance.Values.PipeFlower;
            Fireball(far);
            Assert.True(far.IsDead);
            Assert.Equal(score, SaveGame.Score);
            Play(0.1f);
            Assert.True(far == null);
        }

        [Fact]
        public void JugemThrowsSpinyBallsThatHatchTogezosAndItsCloudBringsANewJugemWhenOneIsStomped()
        {
            LevelScene level = Level();
            // The prefabs chain: the cloud holds a Jugem whose TogezoPrefab is the spiny ball, and
            // the ball's own TogezoPrefab is the Togezo it hatches.
            Togezo togezoPrefab = Prefab<Togezo>("Togezo");
            togezoPrefab.DamageByHead = false;
            TogezoBall ballPrefab = Prefab<TogezoBall>("TogezoBall", typeof(Rotator));
            ballPrefab.TogezoPrefab = togezoPrefab.gameObject;
            Jugem jugemPrefab = Prefab<Jugem>("Jugem", typeof(JugemAnimator));
            jugemPrefab.TogezoPrefab = ballPrefab.gameObject;
            jugemPrefab.Hand = Point("Hand", jugemPrefab, 0.5f, 0.5f);
            // Cloud at (5, 6); after a stomp, a new Jugem is expected RevivalTime (2 s) later.
            Cload cloud = Make<Cload>("Cload", 5, 6);
            cloud.JugemPrefab = jugemPrefab.gameObject;
            cloud.JugemPosition = Point("JugemPosition", cloud, 0, 0.5f);
            cloud.RevivalTime = 2;
            Play(0.7f);
            Jugem jugem = cloud.GetComponentInChildren<Jugem>();
            Animator animator = jugem.GetComponent<Animator>();
            // Within 0.7 s the Jugem on the cloud has set both throw bools; the test calls the
            // clip events itself below.
            Assert.True(animator.GetBool("DecideThrow") && animator.GetBool("Throw"));

            // Pick puts a new ball in the Jugem's hand as a child; Throw releases it.
            AnimationEvent(jugem, "Pick");
            TogezoBall ball = Object.FindObjectOfType<TogezoBall>();
            Assert.Same(jugem.Hand, ball.transform.parent);
            AnimationEvent(jugem, "Throw");
            Assert.Null(ball.transform.parent);
            Vector3 from = ball.transform.position;
            Play(0.3f);
            // Released, the ball falls down and to the left, toward the player.
            Assert.True(ball.transform.position.x < from.x && ball.transform.position.y < from.y);
            Touch(ball, level.Ground, Vector3.up); // bounces
            Play(0.3f);
            Touch(ball, level.Ground, Vector3.up); // hatches
            Play(0.1f);
            Assert.True(ball == null);
            Togezo togezo = Object.FindObjectOfType<Togezo>();
            Assert.Equal(1, Togezo.InstanceCount);
            float x = togezo.transform.position.x;
            Play(0.5f);
            // Hatched, the Togezo walks left.
            Assert.True(togezo.transform.position.x < x);

            // a spiny hurts the player who stomps it; a fireball kills it
            level.Player.Size = PlayerSize.Big;
            // A stomp on it shrinks a Big player to Small and leaves the Togezo alive.
            level.Stomp(C(togezo));
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            Assert.False(togezo.IsDead);
            long score = Combo(v => v.Togezo);
            Fireball(togezo);
            Assert.True(togezo.IsDead);
            Assert.Equal(score, SaveGame.Score);

            // the Jugem stomped, its cloud drifts away, and brings a new one after RevivalTime
            Play(1); // (the player's shrink stops time for a moment)
            score = Combo(v => v.Jugem);
            // Stomped, the Jugem dies, leaves the cloud (no parent) and scores the Jugem value.
            level.Stomp(C(jugem));
            Assert.True(jugem.IsDead);
            Assert.Null(jugem.transform.parent);
            Assert.Equal(score, SaveGame.Score);
            x = cloud.transform.position.x;
            // The cloud moves left more than half a unit in a second; 2.1 s after the stomp it
            // holds a new Jugem, not the dead one.
            Play(1);
            Assert.True(cloud.transform.position.x < x - 0.5f);
            Play(1.1f);
            Jugem next = cloud.GetComponentInChildren<Jugem>();
            Assert.False(next == null || next == jugem || next.IsDead);

            // far from the level's flagpole it comes back as well
            new GameObject("Flagpole").AddComponent<Flagpole>().transform.position = new Vector3(100, 0, 0);
            Play(1);
            level.Stomp(C(next));
            Play(2.1f);
            Jugem third = cloud.GetComponentInChildren<Jugem>();
            Assert.False(third == null || third == next || third.IsDead);
        }

        [Fact]
        public void OctopusSwimsUpTowardAPlayerAboveItAndSinksOtherwise()
        {
            LevelScene level = Level();
            // One octopus below the player's height at y -3 and one above at y 3; only the lower
            // one is expected to swim.
            Octopus below = Make<Octopus>("Octopus", 4, -3, typeof(CapsuleCollider), typeof(OctopusAnimatorManager), typeof(DelayDead));
            Octopus above = Make<Octopus>("Octopus", 8, 3, typeof(CapsuleCollider), typeof(OctopusAnimatorManager), typeof(DelayDead));
            below.RootBone = Point("Root", below, 0, 0);
            above.RootBone = Point("Root", above, 0, 0);
            Play(0.1f);
            Animator animator = below.GetComponent<Animator>();
            Assert.True(animator.GetBool("Swim"));
            Assert.False(above.GetComponent<Animator>().GetBool("Swim"));

            animator.Play("SwimUp"); // the controller plays the stroke
            Vector3 from = below.transform.position, high = above.transform.position;
            Play(0.5f);
            // A stroke moves it left 0.5 and up 0.3 to 0.5 in half a second, while the octopus
            // above sinks 2.5, about 5 units per second.
            Assert.Equal(from.x - 0.5f, below.transform.position.x, 1);
            Assert.InRange(below.transform.position.y, from.y + 0.3f, from.y + 0.5f);
            Assert.Equal(high.y - 2.5f, above.transform.position.y, 1);
            // Idle, it sinks 0.7 to 1 in 0.2 s.
            animator.Play("Idle");
            from = below.transform.position;
            Play(0.2f);
            Assert.InRange(below.transform.position.y, from.y - 1, from.y - 0.7f);

            long score = Combo(v => v.Octopus);
            level.Stomp(C(below));
            Assert.True(below.IsDead);
            Assert.Equal(score, SaveGame.Score);
            // DelayDead removes it within 1.1 s.
            Play(1.1f);
            Assert.True(below == null);
        }

        [Fact]
        public void FishSpawnersSendLeapingAndSwimmingFishOnlyWhileThePlayerIsInTheirStretch()
        {
            LevelScene level = Level();
            // Both spawners sit at x 5 with Range 10; the player at 0 is within 10 of them, and a
            // player at 16 is not.
            FlyFishSpawner leaps = new GameObject("FlyFishSpawner").AddComponent<FlyFishSpawner>();
            leaps.transform.position = new Vector3(5, 0, 0);
            leaps.Range = 10;
            leaps.Fishes = new[] { Prefab<FlyFish>("FlyFish").gameObject };
            SwimFish swimmer = Prefab<SwimFish>("SwimFish", typeof(DelayDead));
            // The curve rises from 0 to 1 and falls back to 0 across keys 0, 1 and 2.
            swimmer.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1), new Keyframe(2, 0));
            SwimFishSpawner swims = new GameObject("SwimFishSpawner").AddComponent<SwimFishSpawner>();
            swims.transform.position = new Vector3(5, 3, 0);
            swims.Range = 10;
            swims.Bullets = new[] { swimmer.gameObject };

            FlyFish fly = Await<FlyFish>(3);
            Vector3 leap = fly.transform.position;
            Play(0.2f);
            Assert.True(fly.transform.position.y > leap.y);
            // The leap heads over the player: a fish starting right of 0 moves left, and one
            // starting left of 0 moves right.
            Assert.Equal(-Mathf.Sign(leap.x), Mathf.Sign(fly.transform.position.x - leap.x)); // over the player at 0
            SwimFish swim = Await<SwimFish>(5);
            Assert.InRange(swim.Speed, swims.MinSpeed, swims.MaxSpeed);
            // A swimming fish starts between the right frustum edge and one unit past it, at a
            // speed within the spawner's bounds, and moves left.
            Assert.InRange(swim.transform.position.x, level.Camera.FrustumHalfWidth, level.Camera.FrustumHalfWidth + 1);
            Vector3 swimming = swim.transform.position;
            Play(0.2f);
            Assert.True(swim.transform.position.x < swimming.x);

            // a touch hurts the player; a stomp kills
            level.Player.Size = PlayerSize.Big;
            // Contact shrinks a Big player to Small; the second of Play after it passes before the
            // stomp.
            Touch(swim, level.Player, Vector3.left);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            Play(1);
            long score = Combo(v => v.Fish);
            level.Stomp(C(swim));
            Assert.True(swim.IsDead);
            Assert.Equal(score, SaveGame.Score);

            // past the stretch: no more fish
            level.Player.transform.position = new Vector3(16, 0, 0);
            Play(0.1f);
            foreach (Enemy fish in All<Enemy>())
                Object.Destroy(fish.gameObject);
            Play(6);
            Assert.Empty(All<Enemy>());
        }

        /// <summary>
        /// A fire bullet as its prefab holds it: it hurts the player it touches
        /// </summary>
        private static GameObject FireBulletPrefab()
        {
            GameObject go = new GameObject("FireBullet");
            // Registered by path, as is the explosion; a spawned explosion is named
            // "Explosion(Clone)", which the tests look for.
            EngineLoop.SetResource("Tests/FireBullet", go);
            go.AddComponent<SphereCollider>();
            go.AddComponent<Skill.Framework.Audio.SoundVolume>();
            go.AddComponent<DamageOnCollid>();
            go.AddComponent<FireBullet>().ExplosionPrefab = new GameObject("Explosion");
            EngineLoop.SetResource("Tests/Explosion", go.GetComponent<FireBullet>().ExplosionPrefab);
            return go;
        }

        [Fact]
        public void FireBulletLauncherSendsBulletsAcrossTheScreenThatHurtThePlayerAndGoOut()
        {
            LevelScene level = Level();
            FireBulletLauncher launcher = new GameObject("FireBulletLauncher").AddComponent<FireBulletLauncher>();
            // At (5, 1) with Range 10, each bullet lasting 3 s.
            launcher.transform.position = new Vector3(5, 1, 0);
            launcher.Range = 10;
            launcher.BulletLifeTime = 3;
            launcher.Bullets = new[] { FireBulletPrefab() };
            FireBullet bullet = Await<FireBullet>(6);
            // A bullet enters one unit past the camera's right edge and moves left at about 2
            // units per second (1.9 to 2.1 in one second).
            Assert.Equal(level.Camera.transform.position.x + level.Camera.FrustumHalfWidth + 1, bullet.transform.position.x, 1);
            Assert.InRange(bullet.transform.position.y, -3, 5);
            Vector3 from = bullet.transform.position;
            Play(1);
            Assert.InRange(bullet.transform.position.x, from.x - 2.1f, from.x - 1.9f);

            // A wall on its left does not stop it. Touching a Big player shrinks the player, and
            // after 3 s the bullet is gone without an explosion.
            Touch(bullet, Wall(from.x - 3), Vector3.right);
            Play(0.02f);
            Assert.False(bullet == null || bullet.IsExploded); // passes through
            level.Player.Size = PlayerSize.Big;
            Touch(bullet, level.Player, Vector3.right);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            Play(3); // (the player's shrink stops time for a moment)
            Assert.True(bullet == null);
            Assert.DoesNotContain(All<Transform>(), t => t.name == "Explosion(Clone)");
        }

        /// <summary>
        /// A Bros on floors 0, 4, 8 that throws hammers
        /// </summary>
        private static Bros MakeBros(float x, float y)
        {
            // Each Bros gets a root, a hand for hammers and both limits set to 3.
            Bros bros = Make<Bros>("Bros", x, y, typeof(BrosAnimator), typeof(BrosStockHelper));
            bros.RootBone = Point("Root", bros, 0, 0);
            bros.HammerSpawnPosition = Point("Hand", bros, 0.3f, 1.2f);
            bros.HammerPrefab = Prefab<Hammer>("Hammer", typeof(GravityMover), typeof(Rotator)).gameObject;
            bros.JumpSpeed = 8;
            bros.LimitLeft = bros.LimitRight = 3;
            return bros;
        }

        /// <summary>
        /// The state of the Bros' own tree
        /// </summary>
        private static string State(Bros bros)
        {
            // Reads the private field _Behavior by reflection; if the field is renamed, GetField
            // returns null and this line throws.
            return ((BrosBehavior)typeof(Bros).GetField("_Behavior", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bros)).CurrentState.Name;
        }

        /// <summary>
        /// One frame; the Throw clip's event throws the hammer
        /// </summary>
        private Hammer BrosFrame(Bros bros)
        {
            Play(EngineLoop.FrameTime);
            Animator animator = bros.GetComponent<Animator>();
            // A set Throw bool stands for the clip playing. Clearing it and calling the Hammer
            // event does what the Animator would, once per throw.
            if (!animator.GetBool("Throw")) return null;
            animator.SetBool("Throw", false);
            AnimationEvent(bros, "Hammer");
            // The last Hammer found is taken as the one just thrown.
            return All<Hammer>()[All<Hammer>().Length - 1];
        }

        [Fact]
        public void BrosWalksThrowsHammersAndJumpsBetweenFloorsThroughItsTree()
        {
            Level();
            // A fixed seed after the level is built, so the Bros' random choices repeat.
            Random.InitState(8);
            Bros bros = MakeBros(6, 0);
            bros.Other = MakeBros(12, 0);
            float minX = 6, maxX = 6, hammerFrom = 0;
            int hammers = 0, thrownAt = 0;
            Hammer hammer = null;
            string floors = "0";
            string state = "";
            for (int i = 0; i < 1200; i++)
            {
                // thrownAt records the frame of the last throw, for the flight check 30 frames
                // later.
                Hammer thrown = BrosFrame(bros);
                if (thrown != null)
                {
                    hammers++;
                    hammer = thrown;
                    hammerFrom = hammer.transform.position.x;
                    thrownAt = i;
                }
                // walking front goes along its facing, back against it (a walk cut short starts over)
                if (!bros.IsThrowing && State(bros).StartsWith("Walk") && State(bros) == state)
                    Assert.Equal(state == "WalkFront" ? 1 : -1, bros.SpeedDirection * bros.FaceDirectionX);
                // Kept for the next frame's check, which only runs when the walk state was not
                // just entered.
                state = State(bros);
                // Thirty frames after a throw, the hammer must be more than 3 units left of where
                // it started.
                if (i == thrownAt + 30 && hammer != null)
                    Assert.True(hammer.transform.position.x < hammerFrom - 3, "a hammer flies toward the player");
                if (bros.IsGrounded)
                {
                    minX = Mathf.Min(minX, bros.transform.position.x);
                    maxX = Mathf.Max(maxX, bros.transform.position.x);
                    // Grounded heights round to a floor number, appended only when it differs from
                    // the last; "0480" means 0, then 4, then 8, then 0.
                    string floor = ((int)Math.Round(bros.transform.position.y)).ToString();
                    if (!floors.EndsWith(floor)) floors += floor;
                }
            }
            Assert.True(maxX - minX > 1, "walks " + minX + ".." + maxX);
            Assert.True(hammers > 5);
            // A climb from 4 to 8, and a drop from 8 to 4 or from 4 to 0.
            Assert.True(floors.Contains("48") && (floors.Contains("84") || floors.Contains("40")), "floors " + floors);
        }

        [Fact]
        public void BrosTreeChasesThePlayerAfterFarTimeAndThrowsOnTwoWalksOfThree()
        {
            Level();
            Bros bros = MakeBros(6, 0);
            bros.gameObject.SetActive(false);
            bros.FarTime = 0; // (as the scene sets it: FarTime starts at each enable)
            bros.gameObject.SetActive(true);
            // T marks a throw and | a return to Default. "T|T||T|" means throw, throw, no throw,
            // throw over four WalkFront passes.
            string passes = "";
            Play(0.02f);
            for (int i = 0; i < 400; i++)
            {
                string state = State(bros);
                if (BrosFrame(bros) != null) passes += "T";
                if (state != "Default" && State(bros) == "Default") passes += "|";
                // Only Default and WalkFront are allowed while it chases.
                Assert.True(State(bros) == "Default" || State(bros) == "WalkFront", State(bros));
            }
            Assert.True(passes.StartsWith("T|T||T|"), passes);
            // It has walked more than a unit past its bound MinX, toward the player.
            Assert.True(bros.transform.position.x < bros.MinX - 1);
        }

        /// <summary>
        /// A tree of its own run on a Bros standing on floor y with its partner beside it (both
        /// still: only the tree acts); the states it enters, with the time since it started
        /// </summary>
        private static List<(string State, float Time)> Decisions(float y, float seconds)
        {
            Bros bros = MakeBros(6, y);
            bros.Other = MakeBros(9, y);
            Run(0.02f);
            // Both components are disabled, so the standalone tree is the only thing acting on
            // this Bros.
            bros.enabled = bros.Other.enabled = false;
            BrosBehavior tree = new BrosBehavior { Controller = bros, ContinuousUpdate = true };
            // Starts with Default at time 0; an entry is added only when the state name changes,
            // timed from the first step.
            var decisions = new List<(string State, float Time)> { ("Default", 0) };
            float start = Time.time;
            for (float t = 0; t < seconds; t += EngineLoop.FrameTime)
            {
                // The tree updates before each frame runs, so a state entered in a step is timed
                // at that step's Time.time.
                tree.Update();
                if (tree.CurrentState.Name != decisions[decisions.Count - 1].State)
                    decisions.Add((tree.CurrentState.Name, Time.time - start));
                Run(EngineLoop.FrameTime);
            }
            return decisions;
        }

        [Fact]
        public void BrosTreeJumpsWhenItsPartnerSharesItsFloorUpFromTheBottomDownFromTheTopNotTwiceInThreeSeconds()
        {
            Level();
            // Two seeds and two floors, bottom (0) and top (8), six seconds each.
            for (int seed = 0; seed < 2; seed++)
            {
                foreach (float floor in new float[] { 0, 8 })
                {
                    Random.InitState(seed);
                    var decisions = Decisions(floor, 6);
                    string trace = "seed " + seed + ": " + string.Join(",", decisions);
                    // jumped starts at -9, so the first jump passes the 3 s spacing; forceJump at
                    // -1 means no look is pending.
                    float forceJump = -1, jumped = -9;
                    int jumps = 0;
                    for (int i = 1; i < decisions.Count; i++)
                    {
                        var (state, time) = decisions[i];
                        if (state == "JumpUp" || state == "JumpDown")
                        {
                            // only up from the bottom, only down from the top, 3 s apart at least
                            Assert.True(state == (floor == 0 ? "JumpUp" : "JumpDown") && time - jumped >= 3, trace);
                            jumped = time;
                            jumps++;
                        }
                        // Leaving Jump, the next state is either JumpUp or JumpDown, timed just
                        // above so the gap is 0, or Default; anything else fails.
                        if (decisions[i - 1].State == "Jump")
                            Assert.True((time - jumped < 0.1f) == (state != "Default"), trace);
                        if (decisions[i - 1].State != "Default")
                            continue;
                        // the partner on its floor: a look a second after the first forces a jump
                        if (forceJump < 0)
                            forceJump = time;
                        else if (time - forceJump >= 1)
                        {
                            // Reached at least 1 s after the first look: a look at 0.5 s makes any
                            // decision out of Default at 1.5 s or later a Jump.
                            Assert.True(state == "Jump", trace);
                            forceJump = -1;
                        }
                    }
                    // At least two directed jumps in six seconds.
                    Assert.True(jumps >= 2, trace);
                }
            }
        }

        /// <summary>
        /// A trigger volume at x with its component, set before it wakes
        /// </summary>
        private static T Trigger<T>(float x, Action<T> set) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            // Inactive while the test's set action fills in its fields; the volume is a box
            // trigger at height 1.
            go.SetActive(false);
            go.transform.position = new Vector3(x, 1, 0);
            go.AddComponent<BoxCollider>().isTrigger = true;
            T trigger = go.AddComponent<T>();
            set(trigger);
            go.SetActive(true);
            return trigger;
        }

        [Fact]
        public void RespawnTriggersBringBackADeadEnemyWhenThePlayerEnters()
        {
            LevelScene level = Level();
            Goomba goomba = Make<Goomba>("Goomba", 5, 0, typeof(DelayDead));
            // The trigger at 3 holds the living Goomba at 5 as its Instance, and a Goomba prefab
            // to respawn from.
            RespawnTrigger trigger = Trigger<RespawnTrigger>(3, t => { t.Prefab = Prefab<Goomba>("Goomba", typeof(DelayDead)).gameObject; t.Instance = goomba; });
            Play(0.5f);
            // Entered while its Goomba lives, the trigger adds no other.
            level.EnterTrigger(C(trigger));
            Assert.Same(goomba, Assert.Single(All<Goomba>()));
            level.Stomp(C(goomba));
            Play(1.1f);
            // After the stomp and its removal, entering brings a new living Goomba at the original
            // (5, 0, 0); entering again while it lives adds none.
            level.EnterTrigger(C(trigger));
            Goomba back = Assert.Single(All<Goomba>());
            Assert.Equal(new Vector3(5, 0, 0), back.transform.position);
            Assert.False(back.IsDead);
            level.EnterTrigger(C(trigger));
            Assert.Single(All<Goomba>());

            // a call trigger (set in the scene to fire on every entry) respawns its triggers'
            // enemies, a flower with its pipe, at most once in 4 s
            PipeFlower flower = Flower(8);
            GameObject flowerPrefab = Prefab<PipeFlower>("PipeFlower").gameObject;
            RespawnFlowerTrigger respawn = Trigger<RespawnFlowerTrigger>(8, t => { t.Prefab = flowerPrefab; t.Instance = flower; });
            // The call trigger at 2 lists the flower's respawn trigger at 8.
            RespawnCallTrigger call = Trigger<RespawnCallTrigger>(2, t => { t.Triggers = new[] { respawn.gameObject }; t.Unlimite = true; });
            Play(0.5f);
            Fireball(flower);
            Play(0.1f);
            level.EnterTrigger(C(call));
            // A new flower in the pipe at x 8, kept as the trigger's Instance.
            PipeFlower next = Assert.Single(All<PipeFlower>());
            Assert.Same(respawn.Instance, next);
            Assert.Equal(8, next.Pipe.position.x);
            Play(0.5f);
            Fireball(next);
            Play(0.1f);
            // This entry comes about 0.6 s after the first respawn, so no flower comes; 4.1 s
            // later one does.
            level.EnterTrigger(C(call));
            Assert.Empty(All<PipeFlower>());
            Play(4.1f);
            level.EnterTrigger(C(call));
            Assert.Single(All<PipeFlower>());
        }

        /// <summary>
        /// The boss as the castle holds it (feet, mouth, fire bullets) with its state weights
        /// </summary>
        private static Bowser MakeBowser(float x, float health, params Bowser.BowserState[] states)
        {
            Bowser bowser = Make<Bowser>("Bowser", x, 0, typeof(BowserAnimator), typeof(BowserSounds), typeof(Kill));
            bowser.Health = health;
            // Limits of 4 either side of x.
            bowser.LimitLeft = bowser.LimitRight = 4;
            bowser.SpeedSmoothing = new Skill.Framework.SmoothingParameters();
            bowser.FootShake = bowser.JumpShake = new Skill.Framework.CameraShakeParams();
            bowser.LeftFoot = Point("LeftFoot", bowser, -0.5f, 0);
            bowser.RightFoot = Point("RightFoot", bowser, 0.5f, 0);
            bowser.FireSpawnPosition = Point("Mouth", bowser, -1, 2);
            bowser.FirePrefab = FireBulletPrefab();
            // Each listed state gets weight 1, so the listed states weigh the same.
            bowser.StateChances = Array.ConvertAll(states, s => new Bowser.StateChance { State = s, Weight = 1 });
            return bowser;
        }

        /// <summary>
        /// xUnit makes a new test class object for each test, so this set starts empty in each one;
        /// Fight adds every Hammer seen, even those later destroyed.
        /// </summary>
        private readonly HashSet<Hammer> _Hammers = new HashSet<Hammer>();

        /// <summary>
        /// The boss's states over that many seconds, each once in a row (hammers thrown are kept)
        /// </summary>
        private string Fight(Bowser bowser, float seconds)
        {
            string states = "";
            for (float t = 0; t < seconds; t += EngineLoop.FrameTime)
            {
                Play(EngineLoop.FrameTime);
                _Hammers.UnionWith(All<Hammer>());
                // Only repeats in a row collapse: Walk, Fire, Walk gives "Walk,Fire,Walk,".
                if (!states.EndsWith(bowser.State + ","))
                    states += bowser.State + ",";
            }
            return states;
        }

        [Fact]
        public void BowserFightsByItsWeightsAndFiresMoreTheHealthierItIs()
        {
            Level();
            // Only Jump is weighted, yet Walk and Fire are expected between jumps.
            Bowser bowser = MakeBowser(10, 500, Bowser.BowserState.Jump);
            // A HammerThrower on its hand, throwing every 0.5 s.
            HammerThrower thrower = Point("Hand", bowser, -1, 2).gameObject.AddComponent<HammerThrower>();
            thrower.Owner = bowser;
            thrower.HammerPrefab = Prefab<Hammer>("Hammer", typeof(GravityMover), typeof(Rotator)).gameObject;
            thrower.Interval = 0.5f;
            Assert.StartsWith("Idle,Walk,Jump,Walk,Fire,Walk,Jump,Walk,Fire,", Fight(bowser, 8.5f)); // no two jumps in a row
            // It faces left, toward the player at x 0.
            Assert.Equal(-1, bowser.FaceDirectionX);
            bowser.StateChances = new[] { new Bowser.StateChance { State = Bowser.BowserState.Fire, Weight = 1 } };
            Hammer[] before = All<Hammer>();
            _Hammers.Clear();
            // With only Fire weighted, it alternates Walk and Fire, possibly ending on a Walk.
            Assert.Matches("^(Walk,Fire,)+(Walk,)?$", Fight(bowser, 6));
            // Hammers present before this fight are removed from the set, leaving those thrown
            // during it.
            _Hammers.ExceptWith(before);
            Assert.InRange(bowser.transform.position.x, bowser.MinX, bowser.MaxX);
            Assert.InRange(_Hammers.Count, 8, 10); // its pattern: 5 ticks of 7 throw (4 the first time)
            // Every hammer moves left.
            foreach (Hammer hammer in _Hammers)
                Assert.Equal(-1, hammer.GetComponent<GravityMover>().MoveDirection.x);

            // the Fire clip's event: one bullet at the player, more at a double fire the healthier it is
            foreach (float health in new float[] { 500, 450, 440, 300 })
            {
                // Old bullets are destroyed and a frame is run, so only this event's bullets are
                // counted.
                foreach (FireBullet old in All<FireBullet>()) Object.Destroy(old.gameObject);
                Play(0.02f);
                bowser.Health = health;
                AnimationEvent(bowser, "Fire", 2);
                Play(0.02f);
                FireBullet[] bullets = All<FireBullet>();
                // Bullets per event by health: 500 and 450 give 3, 440 gives 2 and 300 gives 1.
                Assert.Equal(health >= 450 ? 3 : health >= 350 ? 2 : 1, bullets.Length);
                // The first bullet starts left of the mouth.
                Assert.True(bullets[0].transform.position.x < bowser.FireSpawnPosition.position.x);
            }

            // fireballs take its health; the last one kills it for the boss score of the world (1)
            bowser.Health = 30;
            Fireball(bowser);
            Fireball(bowser);
            // Two fireballs take health from 30 to 10, 10 each; the third kills it.
            Assert.Equal(10, bowser.Health);
            Assert.False(bowser.IsDead);
            // The Boss value alone, without the combo.
            long score = SaveGame.Score + GameDatabase.Instance.Values.Boss;
            Fireball(bowser);
            Assert.True(bowser.IsDead);
            Assert.Equal(score, SaveGame.Score);
        }

        [Fact]
        public void BowserFireThatGoesOutQuietlyOnExpiryStillExplodesOnAWall()
        {
            Level();
            Bowser bowser = MakeBowser(10, 300, Bowser.BowserState.Fire);
            // Set on the prefab before the Fire event spawns from it.
            bowser.FirePrefab.GetComponent<FireBullet>().ExplodeOnExpire = false;
            Play(0.1f);
            AnimationEvent(bowser, "Fire", 2);
            Play(0.02f);
            FireBullet bullet = Assert.Single(All<FireBullet>());
            // A wall half a unit left of the bullet; the contact explodes it at once and leaves an
            // explosion.
            Touch(bullet, Wall(bullet.transform.position.x - 0.5f), Vector3.right);
            Assert.True(bullet.IsExploded);
            Assert.Contains(All<Transform>(), t => t.name == "Explosion(Clone)");
        }

        /// <summary>
        /// The castle's end: lava, the bridge (pieces from x 10 to 15, its trigger at 9), the boss
        /// on it, the key at 17, the cutscene and its ending
        /// </summary>
        private static BowserBridge Castle(out Bowser bowser, out EndCastleCutscene cutscene)
        {
            new GameObject("Lava").AddComponent<Lava>();
            GameObject bridge = new GameObject("Bridge");
            // The bridge stays inactive until its pieces, trigger and BowserBridge exist.
            bridge.SetActive(false);
            bridge.transform.position = new Vector3(10, 0, 0);
            bridge.AddComponent<BoxCollider>();
            // Six FallDown pieces at local x 0 to 5, so world x 10 to 15, under the bridge.
            for (int i = 0; i < 6; i++)
                Point("Piece", bridge.transform, i, -0.5f).gameObject.AddComponent<FallDown>();
            // The trigger lies at x 9, a unit before the first piece.
            Transform trigger = Point("Trigger", bridge.transform, -1, 1);
            trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            trigger.gameObject.AddComponent<BridgeTrigger>();
            BowserBridge result = bridge.AddComponent<BowserBridge>();
            bridge.SetActive(true);

            // Bowser at 14 on the bridge with only Fire weighted; the key at 17, past the bridge's
            // end.
            bowser = MakeBowser(14, 500, Bowser.BowserState.Fire);
            GameObject key = new GameObject("Key");
            key.transform.position = new Vector3(17, 0.5f, 0);
            key.AddComponent<BoxCollider>();
            key.AddComponent<TopBottom>().Top = Point("Top", key.transform, 0, -0.5f);
            key.AddComponent<BridgeKey>();

            GameObject end = new GameObject("EndCastleCutscene");
            // Inactive until Ending and its two characters are set; Peach is the first child and
            // Mario the second.
            end.SetActive(false);
            cutscene = end.AddComponent<EndCastleCutscene>();
            cutscene.Ending = new GameObject("Ending");
            SelectEndCharacter select = cutscene.Ending.AddComponent<SelectEndCharacter>();
            select.Peach = Point("Peach", cutscene.Ending.transform, 0, 0).gameObject;
            select.Mario = Point("Mario", cutscene.Ending.transform, 1, 0).gameObject;
            end.SetActive(true);
            return result;
        }

        [Fact]
        public void TouchingTheKeyDropsTheBridgePieceByPieceAndBowserIntoTheLavaAndTheLastCastleEndsTheGame()
        {
            LevelScene level = Level("world12-4");
            SaveGame.MyInstance.Profile.World = WorldVersion.SuperMario2;
            BowserBridge bridge = Castle(out Bowser bowser, out EndCastleCutscene cutscene);
            FallDown[] pieces = bridge.GetComponentsInChildren<FallDown>();
            Play(1);
            Assert.False(cutscene.Ending.activeSelf || bowser.IsDieing);

            level.Player.transform.position = new Vector3(17, 0, 0); // the player walks onto the key
            // After 0.05 s on the key: movement is stopped, Bowser is dying, and the piece at x
            // 15, nearest the key, has dropped first.
            Play(0.05f);
            Assert.True(GameInput.DisableMove);
            Assert.True(bowser.IsDieing && !bowser.AllowFight);
            Assert.True(pieces[5].enabled && !pieces[4].enabled);
            // Pieces drop one by one from the key end, about 0.2 s apart; the earlier one is
            // already lower.
            Play(0.2f);
            Assert.True(pieces[4].enabled && !pieces[3].enabled);
            Assert.True(pieces[5].transform.position.y < pieces[4].transform.position.y);
            Assert.False(bridge.IsBroken || bowser.IsDead);
            // Within another 0.8 s the bridge is broken and Bowser dead.
            Play(0.8f);
            Assert.True(bridge.IsBroken && bowser.IsDead);

            // thrown off, it falls into the lava (a splash) before the ending shows
            for (int i = 0; i < 120 && Lava.Instance.GetHeight(bowser.transform.position.x) == 0; i++)
                Play(EngineLoop.FrameTime);
            // The loop stops at the first frame the lava has a height under Bowser's x; by then he
            // is below LavaHeight.
            Assert.True(bowser.transform.position.y < bowser.LavaHeight);
            Assert.NotEqual(0, Lava.Instance.GetHeight(bowser.transform.position.x));
            Assert.False(cutscene.Ending.activeSelf);
            // The ending follows a second later, and the player is forced right.
            Play(1);
            Assert.True(cutscene.Ending.activeSelf);
            Assert.True(cutscene.Ending.transform.GetChild(0).gameObject.activeSelf); // Peach, for Mario
            Assert.False(cutscene.Ending.transform.GetChild(1).gameObject.activeSelf);
            Assert.True(GameInput.ForceRight);

            // A restart and a fresh first scene read the save: the game counts as finished.
            Restart();
            BuildFirstScene();
            Run(0.1f);
            Assert.True(SaveGame.IsGameFinished);
        }

        [Fact]
        public void AFirstCastleEndsAsAFlagDoesAndLeadsOnToTheNextWorld()
        {
            LevelScene level = Level("world1-4");
            // The tally is taken from the level before the castle is built.
            EndSceneScores tally = PlayerLevelEndTests.Tally(level);
            Castle(out Bowser bowser, out EndCastleCutscene cutscene);
            level.Player.transform.position = new Vector3(17, 0, 0);
            // In world1-4 the key leads to the result panel within 8 s, and the completion count
            // stays 0.
            Play(8);
            Assert.True(level.Hud.ResultPanel.activeSelf);
            Assert.Equal(0, SaveGame.MyInstance.Profile.CompleteCount);

            // Continuing loads the next world's first level.
            tally.Continue();
            Run(2);
            Assert.Equal("world2-1", Skill.Framework.SceneLoadManager.NextScene);
        }

        [Fact]
        public void BridgeTriggerStopsTheCameraAndDropsTheBridge()
        {
            LevelScene level = Level();
            BowserBridge bridge = Castle(out Bowser bowser, out EndCastleCutscene cutscene);
            Play(0.1f);
            level.EnterTrigger(C(bridge.GetComponentInChildren<BridgeTrigger>()));
            // Camera MaxX is expected at 18 less the frustum's full width, to 3 decimals; with a
            // half width of 7 that is 4.
            Assert.Equal(9 + 6 + 3 - level.Camera.FrustumHalfWidth * 2, level.Camera.MaxX, 3);
            // The bridge's own collider is off, and the bridge is broken within 1.3 s.
            Assert.False(C(bridge).enabled);
            Play(1.3f);
            Assert.True(bridge.IsBroken);
        }
    }
}
