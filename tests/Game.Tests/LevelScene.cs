using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Program;

namespace Game.Tests
{
    /// <summary>
    /// A level as its scene holds it, loaded after the first scene (whose settings, save and
    /// database persist): the player prefab under "Characters/&lt;selected character&gt;" (one body
    /// per size), a level root with Activation and a long flat ground, LevelSettings (which brings
    /// the player in at StartPosition), the camera with PlayerCamera, GameTimer, MusicPlayer,
    /// PlayerSounds, ScoreHud, Hud with its panels, LevelLoader, and GamePad with the keyboard pad
    /// (GPad: keys of the settings, arrows through the "Horizontal"/"Vertical" axes). The physics
    /// engine's part is the helpers below: they send the messages it would send.
    /// </summary>
    public sealed class LevelScene
    {
        /// <summary>
        /// Where LevelSettings brings the player in, above the ground
        /// </summary>
        public static readonly Vector3 StartPosition = new Vector3(0, 1, 0);
        /// <summary>
        /// Height of the top of the ground
        /// </summary>
        public const float GroundTop = 0;

        public GameObject PlayerPrefab { get; private set; }
        public Collider Ground { get; private set; }
        public LevelSettings Settings { get; private set; }
        public PlayerCamera Camera { get; private set; }
        public GameTimer Timer { get; private set; }
        public MusicPlayer Music { get; private set; }
        public PlayerSounds Sounds { get; private set; }
        public ScoreHud Scores { get; private set; }
        public Hud Hud { get; private set; }
        public GamePad Pad { get; private set; }

        /// <summary>
        /// The player of the level (brought in by LevelSettings)
        /// </summary>
        public Player Player { get { return Player.Instance; } }

        /// <summary>
        /// Load the profile's level scene (SaveGame.ContinueLevel) as the game does, one frame so
        /// the load completes, then build what the scene holds. Needs the first scene built.
        /// </summary>
        public static LevelScene Build()
        {
            SceneManager.LoadScene(SaveGame.ContinueLevel);
            EngineLoop.Frame();

            LevelScene level = new LevelScene();
            level.PlayerPrefab = BuildPlayerPrefab(SaveGame.MyInstance.Profile.SelectedCharacter.ToString());

            GameObject root = Inactive("Level", null);
            root.AddComponent<Activation>();
            GameObject ground = Inactive("Ground", root);
            ground.tag = "Ground";
            ground.layer = Layers.GroundLayer;
            BoxCollider box = ground.AddComponent<BoxCollider>();
            box.center = new Vector3(0, GroundTop - 0.5f, 0);
            box.size = new Vector3(1000, 1, 1);
            ground.SetActive(true);
            level.Ground = box;

            GameObject camera = Inactive("Main Camera", null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographic = true;
            level.Camera = camera.AddComponent<PlayerCamera>();

            GameObject settings = Inactive("LevelSettings", null);
            settings.transform.position = StartPosition;
            level.Settings = settings.AddComponent<LevelSettings>();

            GameObject game = Inactive("Game", null);
            level.Timer = game.AddComponent<GameTimer>();
            level.Music = game.AddComponent<MusicPlayer>();
            level.Music.Music = AudioClip.Create("Music", 44100 * 60, 1, 44100, false);
            level.Music.FastMusic = AudioClip.Create("FastMusic", 44100 * 60, 1, 44100, false);
            level.Sounds = Inactive("PlayerSounds", null).AddComponent<PlayerSounds>();
            level.Scores = Inactive("ScoreHud", null).AddComponent<ScoreHud>();
            GameObject popup = new GameObject("ScorePopup");
            EngineLoop.SetResource("Tests/ScorePopup", popup);
            popup.AddComponent<TextMesh>();
            level.Scores.Prefab = popup;

            GameObject hud = Inactive("Hud", null);
            hud.AddComponent<CanvasGroup>();
            level.Hud = hud.AddComponent<Hud>();
            level.Hud.Pause = Child("Pause", hud).AddComponent<Button>();
            level.Hud.ResultPanel = Inactive("ResultPanel", hud);
            level.Hud.TopBars = new GameObject[] { Inactive("TopBar", hud) };
            level.Hud.TimeOverInfo = Inactive("TimeOverInfo", hud);
            level.Hud.SaveMe = Inactive("SaveMe", hud);
            level.Hud.SaveMeInfo = Inactive("SaveMeInfo", hud);

            GameObject loader = Inactive("LevelLoader", null);
            loader.AddComponent<LevelLoader>();

            GameObject pad = Inactive("GamePad", null);
            level.Pad = pad.AddComponent<GamePad>();
            level.Pad.Pads = new GamePadInterface[] { Child("Keyboard", pad).AddComponent<GPad>() };

            // The scene wakes: each object in the order above.
            foreach (GameObject go in new[] { root, camera, settings, game, level.Sounds.gameObject, level.Scores.gameObject, hud, loader, pad })
                go.SetActive(true);
            return level;
        }

        /// <summary>
        /// The character's prefab as the asset database holds it: tagged "Player", a box collider,
        /// PlayerBodyChanger and Player with one body per PlayerSize (PlayerBody, PlayerAnimator and
        /// a child SkinnedMeshRenderer each).
        /// </summary>
        public static GameObject BuildPlayerPrefab(string character)
        {
            GameObject prefab = new GameObject(character);
            EngineLoop.SetResource("Characters/" + character, prefab);
            prefab.tag = "Player";
            BoxCollider box = prefab.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.45f, 0);
            box.size = new Vector3(0.8f, 0.9f, 0.8f);
            prefab.AddComponent<PlayerBodyChanger>();
            Player player = prefab.AddComponent<Player>();
            string[] sizes = System.Enum.GetNames(typeof(PlayerSize));
            player.Bodies = new PlayerBody[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
            {
                GameObject body = Child(sizes[i], prefab);
                player.Bodies[i] = body.AddComponent<PlayerBody>();
                body.AddComponent<PlayerAnimator>();
                Child("Mesh", body).AddComponent<SkinnedMeshRenderer>();
            }
            return prefab;
        }

        #region The physics engine's part

        /// <summary>
        /// Two colliders touch: OnCollisionEnter to both objects, each with the contact normal
        /// pointing to itself (normal is the one that points to a).
        /// </summary>
        public static void Collide(GameObject a, Collider b, Vector3 point, Vector3 normal)
        {
            EngineLoop.SendCollision(a, "OnCollisionEnter", b, point, normal);
            EngineLoop.SendCollision(b.gameObject, "OnCollisionEnter", a.GetComponent<Collider>(), point, -normal);
        }

        /// <summary>
        /// The two colliders part: OnCollisionExit to both
        /// </summary>
        public static void Part(GameObject a, Collider b)
        {
            EngineLoop.SendCollision(a, "OnCollisionExit", b, a.transform.position, Vector3.zero);
            EngineLoop.SendCollision(b.gameObject, "OnCollisionExit", a.GetComponent<Collider>(), a.transform.position, Vector3.zero);
        }

        /// <summary>
        /// The player lands on the ground below it
        /// </summary>
        public void StandOnGround()
        {
            Vector3 p = Player.transform.position;
            Collide(Player.gameObject, Ground, new Vector3(p.x, GroundTop, p.z), Vector3.up);
        }

        /// <summary>
        /// The player runs into other at its own height, from the side other is on
        /// </summary>
        public void HitFromSide(Collider other)
        {
            Vector3 p = Player.transform.position;
            Vector3 normal = other.transform.position.x > p.x ? Vector3.left : Vector3.right;
            Collide(Player.gameObject, other, p + new Vector3(-normal.x * 0.4f, Player.Height / 2, 0), normal);
        }

        /// <summary>
        /// The player falls on top of other (an enemy: a stomp)
        /// </summary>
        public void Stomp(Collider other)
        {
            Collide(Player.gameObject, other, Player.transform.position, Vector3.up);
        }

        /// <summary>
        /// The player enters the trigger: OnTriggerEnter to both objects
        /// </summary>
        public void EnterTrigger(Collider trigger)
        {
            EngineLoop.SendTrigger(trigger.gameObject, "OnTriggerEnter", Player.GetComponent<Collider>());
            EngineLoop.SendTrigger(Player.gameObject, "OnTriggerEnter", trigger);
        }

        #endregion
    }
}
