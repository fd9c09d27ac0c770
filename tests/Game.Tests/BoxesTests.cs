/*
 * Checks the boxes the player bumps with its head by building each box the way a level scene holds
 * it, bumping it from below through a simulated player contact, and advancing engine time with
 * Run. Box<T> returns an inactive box, and each test sets its prefabs before activating it, so the
 * box's fields are in place when it wakes. Bump jumps and then reports a collision at the player's
 * head. BumpAndLand also puts the player back on the ground so the next jump starts fresh.
 * Assertions read world-wide state such as SaveGame coins and score, the profile's Hiddens and the
 * objects found in the world.
 */
using Skill.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 9: the boxes the player bumps with its head (QBox.Act through Player's contact from
    /// below), each built as a level scene holds it. QBox's check for an enemy or item on top uses
    /// Physics.Raycast, which the stand-in answers with no hit: that part is not run here.
    /// </summary>
    public class BoxesTests : LevelPartsTest
    {
        [Fact]
        public void CoinBoxGivesACoinPerBumpUntilItsCoinsAreGone()
        {
            LevelScene level = Level();
            Material spent = new Material((Shader)null) { name = "Spent" };
            CoinBox box = Box<CoinBox>(new Vector3(0, 3, 0));
            // Three coins against four bumps: the fourth bump finds the box empty, so exactly
            // three coins are paid and the renderer ends with DeactiveMat.
            box.CointCount = 3;
            box.DeactiveMat = spent;
            box.CoinPrefab = Prefab("Coin");
            box.gameObject.SetActive(true);
            // The total is compared relative to this starting value, while LevelCoins is compared
            // with 3 outright.
            int coins = SaveGame.Coins;

            // Each bump is followed by a landing, so each jump counts as a new hit rather than one
            // long contact.
            for (int i = 0; i < 4; i++)
                BumpAndLand(level, box);

            Assert.Equal(coins + 3, SaveGame.Coins);
            Assert.Equal(3, SaveGame.LevelCoins);
            Assert.Same(spent, box.GetComponentInChildren<Renderer>().sharedMaterial);
        }

        [Fact]
        public void RedMushroomBoxGivesAMushroomToASmallPlayerAndAFlowerToABigOne()
        {
            LevelScene level = Level();
            GameObject mushroom = Prefab("Mushroom", typeof(Rigidbody), typeof(BoxCollider), typeof(Mashroom));
            GameObject flower = Prefab("Flower", typeof(BoxCollider), typeof(SunFlower));
            QBoxRedMashroom small = Box<QBoxRedMashroom>(new Vector3(0, 3, 0));
            // Both boxes stand at the same place, so whatever either one gives appears at x 0.
            QBoxRedMashroom big = Box<QBoxRedMashroom>(new Vector3(0, 3, 0));
            foreach (QBoxRedMashroom box in new[] { small, big })
            {
                box.MashroomPrefab = mushroom;
                box.FlowerPrefab = flower;
                box.gameObject.SetActive(true);
            }

            BumpAndLand(level, small);
            Mashroom given = Object.FindObjectOfType<Mashroom>();
            Assert.NotNull(given);
            // The Spawn child sits one unit above the box at y 3, so the mushroom starts at y 4
            // and may rise from there.
            Assert.Equal(0, given.transform.position.x);
            Assert.True(given.transform.position.y >= 4);

            // Growing the player before the second bump makes the other box give the flower, and
            // Assert.Single confirms that no second mushroom appeared.
            level.Player.Size = PlayerSize.Big;
            Bump(level, big);
            // The content appears after a short delay, so time has to pass before the search.
            Run(0.2f);
            Assert.NotNull(Object.FindObjectOfType<SunFlower>());
            Assert.Single(Object.FindObjectsOfType<Mashroom>());
        }

        [Fact]
        public void GreenMushroomBoxGivesItsOneUpOnceAndTheReplacementAfterwards()
        {
            LevelScene level = Level();
            // GreenBox also puts a red box into GlobalSettings.Replace1Up, which is what a box
            // gives once its 1-up has been taken.
            QBoxGreenMashroom box = GreenBox();
            Bump(level, box);
            Run(0.2f);
            Assert.True(Object.FindObjectOfType<Mashroom>().ExtraLife);
            // Taking the 1-up records one entry in the profile's Hiddens, and that entry survives
            // the restart below.
            Assert.Single(SaveGame.MyInstance.Profile.Hiddens);

            // The level played again: the box at the same place gives the replacement's prefab.
            Restart();
            level = Level();
            box = GreenBox();
            Bump(level, box);
            Run(0.2f);
            Mashroom given = Object.FindObjectOfType<Mashroom>();
            Assert.False(given.ExtraLife);
            // Instantiate names a copy with the "(Clone)" suffix, so this name shows the mushroom
            // came from the replacement red box's prefab and not from the 1-up.
            Assert.Equal("Red mushroom(Clone)", given.name);
        }

        [Fact]
        public void StarBoxGivesAStar()
        {
            LevelScene level = Level();
            QBoxStar box = Box<QBoxStar>(new Vector3(0, 3, 0));
            GameObject star = Prefab("Star", typeof(Rigidbody), typeof(BoxCollider), typeof(Star));
            // The star prefab gets a renderer child, the same way the pause test builds it.
            Child("Mesh", star).AddComponent<Renderer>();
            box.StarPrefab = star;
            box.gameObject.SetActive(true);

            Bump(level, box);
            Run(0.2f);

            Assert.NotNull(Object.FindObjectOfType<Star>());
        }

        [Fact]
        public void MagicBeanBoxGrowsABeanstalkThatLeadsWhereTheBoxSays()
        {
            LevelScene level = Level();
            QBoxMagicBean box = Box<QBoxMagicBean>(new Vector3(0, 3, 0));
            Transform destination = new GameObject("Secret").transform;
            // The Transition sits on the box, and the assertions below check that the grown bean
            // carries the same destination and BeanUp.
            Transition transition = box.gameObject.AddComponent<Transition>();
            transition.DestPosition = destination;
            transition.BeanUp = true;
            box.BeanPrefab = BeanPrefab();
            box.gameObject.SetActive(true);

            Bump(level, box);
            Run(1f);

            MagicBean bean = Object.FindObjectOfType<MagicBean>();
            Assert.NotNull(bean);
            Assert.Same(destination, bean.GetComponent<Transition>().DestPosition);
            Assert.True(bean.GetComponent<Transition>().BeanUp);
            // Grown: its 16 bones, set back at the spawn, all stand out again.
            Transform bone = bean.Root;
            // Walking GetChild(0) down from Root reaches Bone0 through Bone15, and each one must
            // be back at the ChildOffset of -0.5 on x.
            for (int i = 0; i < 16; i++)
            {
                bone = bone.GetChild(0);
                Assert.Equal(-0.5f, bone.localPosition.x);
            }
        }

        [Fact]
        public void BrickBumpsUnderASmallPlayerAndBreaksUnderABigOne()
        {
            LevelScene level = Level();
            BrickBox brick = Box<BrickBox>(new Vector3(0, 3, 0));
            GameObject pieces = Prefab("Brick pieces");
            Child("Piece", pieces).AddComponent<GravityMover>();
            brick.BreakPrefab = pieces;
            brick.gameObject.SetActive(true);
            long score = SaveGame.Score;

            // While the player is small, the brick only rises: with mover Speed 2 it is about 0.2
            // up after 0.1 s, which is above 3.1.
            Bump(level, brick);
            Run(0.1f);
            Assert.True(brick.transform.position.y > 3.1f);
            // By now the bump is over; the landing lets the next jump start.
            Run(0.2f);
            level.StandOnGround();
            Run(0.1f);
            // The brick is back at y 3 within three decimals, and a small player's bump scores
            // nothing.
            Assert.Equal(3, brick.transform.position.y, 3);
            Assert.Equal(score, SaveGame.Score);

            level.Player.Size = PlayerSize.Big;
            Bump(level, brick);
            Run(0.1f);
            // Unity's overloaded == is true for a destroyed object, so this shows a big player's
            // bump destroyed the brick.
            Assert.True(brick == null);
            Assert.Equal(score + ScoreValues.BrickBox, SaveGame.Score);
            GravityMover piece = Object.FindObjectOfType<GravityMover>();
            // The GravityMover on the spawned piece has moved it away from the brick's height.
            Assert.NotEqual(3, piece.transform.position.y);
        }

        [Fact]
        public void HiddenBoxTurnsIntoItsBoxAndGivesItsContentWhenBumped()
        {
            LevelScene level = Level();
            HiddenQBox hidden = Box<HiddenQBox>(new Vector3(0, 3, 0));
            GameObject prefab = Prefab("Coin box");
            prefab.AddComponent<BoxCollider>();
            // The prefab's own transform serves as the spawn place of the coin box it holds.
            prefab.AddComponent<CoinBox>().SpawnPosition = prefab.transform;
            hidden.QBoxPrefab = prefab;
            hidden.gameObject.SetActive(true);
            int coins = SaveGame.Coins;

            Bump(level, hidden);
            Run(0.1f);

            // The hidden box removes itself and leaves a copy of its QBoxPrefab in its place.
            Assert.True(hidden == null);
            CoinBox box = Object.FindObjectOfType<CoinBox>();
            Assert.Equal(new Vector3(0, 3, 0), box.transform.position);
            // The coin box starts with 10 coins, and the bump that revealed it paid one, leaving 9
            // with one coin added to SaveGame.
            Assert.Equal(9, box.CointCount);
            Assert.Equal(coins + 1, SaveGame.Coins);
        }

        [Fact]
        public void QuestionBoxGivesOnlyOnceAfterItsDelayHeldByAPauseAndShowsItIsSpent()
        {
            Level();
            Material spent = new Material((Shader)null) { name = "Spent" };
            QBoxStar box = Box<QBoxStar>(new Vector3(0, 3, 0));
            box.StarPrefab = Prefab("Star", typeof(Rigidbody), typeof(BoxCollider), typeof(Star));
            Child("Mesh", box.StarPrefab).AddComponent<Renderer>();
            box.DeactiveMat = spent;
            SaveObject save = box.gameObject.AddComponent<SaveObject>();
            box.gameObject.SetActive(true);

            // The first Act reports a hit and the second reports none, because a question box
            // gives only once.
            Assert.True(box.Act());
            Assert.False(box.Act());
            // The spent look and the SaveObject mark are set at the hit itself, before the content
            // appears.
            Assert.Same(spent, box.GetComponentInChildren<Renderer>().sharedMaterial);
            Assert.True(save.IsDeactive);
            Run(0.05f);
            Global.IsGamePaused = true; // as the pause menu does
            // Paused time doesn't count toward the delay: 0.3 s of pause gives nothing, while 0.05
            // s before the pause plus 0.1 s after it is enough.
            Run(0.3f);
            Assert.Null(Object.FindObjectOfType<Star>());
            Global.IsGamePaused = false;
            Run(0.1f);
            Assert.Single(Object.FindObjectsOfType<Star>());
            // A spent box gives no second star, even after more time passes.
            Assert.False(box.Act());
            Run(0.3f);
            Assert.Single(Object.FindObjectsOfType<Star>());
        }

        [Fact]
        public void CoinBoxPaysNothingWithinTwoTenthsAndItsLastCoinOnceItsWindowIsOver()
        {
            Level();
            Material spent = new Material((Shader)null) { name = "Spent" };
            CoinBox box = Box<CoinBox>(new Vector3(0, 3, 0));
            box.DeactiveMat = spent;
            box.gameObject.SetActive(true);
            int coins = SaveGame.Coins;

            Assert.True(box.Act());
            // A second hit within 0.2 s of the first pays nothing.
            Assert.False(box.Act());
            Run(0.25f);
            Assert.True(box.Act());
            // 10 coins: the window is 10 * 0.5 + 0.5 = 5.5 s from the first hit.
            Run(5);
            // At 5.25 s the window is still open and the box doesn't look spent yet.
            Assert.NotSame(spent, box.GetComponentInChildren<Renderer>().sharedMaterial);
            Run(0.3f);
            // At 5.55 s the window is over, so this hit pays the last coin at once and the box is
            // spent. That makes three coins in total, paid at 0, 0.25 and 5.55 s.
            Assert.True(box.Act());
            Assert.False(box.Act());
            Run(0.3f);
            Assert.False(box.Act());

            Assert.Equal(coins + 3, SaveGame.Coins);
            Assert.Equal(0, box.CointCount);
            Assert.Same(spent, box.GetComponentInChildren<Renderer>().sharedMaterial);
        }

        [Fact]
        public void RedBoxChoosesBySizeWhenItsContentAppearsAddsItsSpeedAndReportsAMissingPrefab()
        {
            LevelScene level = Level();
            GameObject mushroom = Prefab("Mushroom", typeof(Rigidbody), typeof(BoxCollider), typeof(Mashroom));
            QBoxRedMashroom first = Box<QBoxRedMashroom>(new Vector3(0, 3, 0));
            first.MashroomPrefab = mushroom;
            first.FlowerPrefab = Prefab("Flower", typeof(BoxCollider), typeof(SunFlower));
            QBoxRedMashroom second = Box<QBoxRedMashroom>(new Vector3(4, 3, 0));
            second.MashroomPrefab = mushroom;
            QBoxRedMashroom third = Box<QBoxRedMashroom>(new Vector3(8, 3, 0));
            third.MashroomPrefab = mushroom;
            third.Speed = 2;
            foreach (QBoxRedMashroom box in new[] { first, second, third })
                box.gameObject.SetActive(true);
            string error = null;
            // The handler keeps the last error message the game logs, which lets the missing
            // prefab be checked.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) error = message; };

            // Hit while small, grown before the delay is over: the flower.
            first.Act();
            level.Player.Size = PlayerSize.Big;
            Run(0.2f);
            Assert.NotNull(Object.FindObjectOfType<SunFlower>());
            Assert.Null(Object.FindObjectOfType<Mashroom>());
            // GetPrefab now answers with the flower because the player is big, so the choice
            // follows the size at the time the content appears.
            Assert.Same(first.FlowerPrefab, first.GetPrefab());

            // Big, with no flower: nothing, and the missing prefab is told.
            second.Act();
            Run(0.2f);
            Assert.Null(Object.FindObjectOfType<Mashroom>());
            Assert.Contains("Mashroom not found", error);

            level.Player.Size = PlayerSize.Small;
            third.Act();
            Run(0.2f);
            // The mushroom's own speed of 1 plus the box's Speed of 2.
            Assert.Equal(1 + 2, Object.FindObjectOfType<Mashroom>().Speed);
        }

        [Fact]
        public void GreenBoxRemembersEachOneUpByTheBoxesPlaceAndNothingForAPlainMushroom()
        {
            Level();
            QBoxGreenMashroom first = GreenBox();
            QBoxGreenMashroom other = Box<QBoxGreenMashroom>(new Vector3(6, 3, 0));
            other.MashroomPrefab = first.MashroomPrefab;
            other.gameObject.SetActive(true);
            QBoxGreenMashroom plain = Box<QBoxGreenMashroom>(new Vector3(7, 3, 0));
            plain.MashroomPrefab = Prefab("Mushroom", typeof(Rigidbody), typeof(BoxCollider), typeof(Mashroom));
            plain.gameObject.SetActive(true);

            first.Act();
            other.Act();
            plain.Act();
            Run(0.2f);

            // The id: build index * 1,000,000 + floor(x * 20 + y).
            int scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex * 1000000;
            // Box (5, 3) gives 5 * 20 + 3 = 103 and box (6, 3) gives 123; the plain box at (7, 3)
            // would give 143, but it is absent because its mushroom is no 1-up.
            Assert.Equal(new[] { scene + 103, scene + 123 }, SaveGame.MyInstance.Profile.Hiddens);
            Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<Mashroom>(), m => m.ExtraLife).Length);
        }

        [Fact]
        public void BrickHitAgainDuringItsBumpComesBackToItsPlace()
        {
            Level();
            BrickBox brick = Box<BrickBox>(new Vector3(0, 3, 0));
            brick.gameObject.SetActive(true);

            // A brick's Act reports no content, so it returns false on each hit.
            Assert.False(brick.Act());
            Run(0.1f);
            // The second hit comes while the brick is still moving; after a second it must rest
            // exactly where it started.
            Assert.False(brick.Act());
            Run(1);

            Assert.Equal(3, brick.transform.position.y, 4);
        }

        #region The level

        /// <summary>
        /// The player jumps and its head meets the box from below, as the physics engine reports it
        /// </summary>
        private static void Bump(LevelScene level, QBox box)
        {
            // A held Space starts a jump, and it is released so the next Bump can press it again.
            EngineLoop.Press(KeyCode.Space);
            Run(0.05f);
            EngineLoop.Release(KeyCode.Space);
            // The contact point is the top of the player, Height above its position.
            Vector3 head = level.Player.transform.position + new Vector3(0, level.Player.Height, 0);
            LevelScene.Collide(level.Player.gameObject, box.GetComponent<Collider>(), head, Vector3.down);
        }

        /// <summary>
        /// Bump, then the player falls back on the ground
        /// </summary>
        private static void BumpAndLand(LevelScene level, QBox box)
        {
            Bump(level, box);
            // The box's bump lasts about 0.3 s, so the player lands on the ground after it is
            // done.
            Run(0.25f);
            level.StandOnGround();
            Run(0.05f);
        }

        /// <summary>
        /// A box as a scene holds it, inactive for its fields to be set: collider, sound, the bump
        /// mover (off until a hit), a renderer child and the place where its content appears.
        /// </summary>
        private static T Box<T>(Vector3 position) where T : QBox
        {
            // The box starts inactive so the test can set its prefabs and materials before the
            // components wake.
            GameObject go = Inactive(typeof(T).Name, position);
            go.tag = "QBox";
            go.AddComponent<BoxCollider>();
            go.AddComponent<AudioSource>();
            UpDownMover mover = go.AddComponent<UpDownMover>();
            // Speed 2 with a rise and fall of 0.3 gives the timings the brick test relies on.
            mover.Speed = 2;
            mover.Up = mover.Down = 0.3f;
            // The mover stays off until a hit turns it on; otherwise the box would bob from the
            // start.
            mover.enabled = false;
            Child("Mesh", go).AddComponent<Renderer>().sharedMaterial = new Material((Shader)null) { name = "QBox" };
            Transform spawn = Child("Spawn", go).transform;
            // Content appears one unit above the box.
            spawn.localPosition = Vector3.up;
            T box = go.AddComponent<T>();
            box.SpawnPosition = spawn;
            return box;
        }

        /// <summary>
        /// A green box at (5, 3) with a 1-up, and GlobalSettings' replacement boxes
        /// </summary>
        private static QBoxGreenMashroom GreenBox()
        {
            GameObject oneUp = Prefab("1-up", typeof(Rigidbody), typeof(BoxCollider));
            oneUp.AddComponent<Mashroom>().ExtraLife = true;
            GameObject red = Prefab("Red box", typeof(BoxCollider));
            red.AddComponent<QBoxRedMashroom>().MashroomPrefab = Prefab("Red mushroom", typeof(Rigidbody), typeof(BoxCollider), typeof(Mashroom));
            // The only replacement is the red box, whose mushroom prefab is named "Red mushroom".
            GlobalSettings.MyInstance.Replace1Up = new[] { red };

            QBoxGreenMashroom box = Box<QBoxGreenMashroom>(new Vector3(5, 3, 0));
            box.MashroomPrefab = oneUp;
            box.gameObject.SetActive(true);
            return box;
        }

        /// <summary>
        /// A bean prefab: MagicBean with a chain of 16 bones under its Root, and a Transition
        /// </summary>
        private static GameObject BeanPrefab()
        {
            GameObject bean = Prefab("Bean", typeof(AudioSource));
            Transform root = Child("Root", bean).transform;
            Transform parent = root;
            // Seventeen bones are built, one more than the test walks through, each offset by the
            // same -0.5 as ChildOffset.
            for (int i = 0; i < 17; i++)
            {
                parent = Child("Bone" + i, parent.gameObject).transform;
                parent.localPosition = new Vector3(-0.5f, 0, 0);
            }
            MagicBean magic = bean.AddComponent<MagicBean>();
            magic.Root = root;
            magic.GrowSpeed = 50;
            magic.ChildOffset = -0.5f;
            bean.AddComponent<Transition>();
            return bean;
        }

        #endregion
    }
}
