using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests of issue 9: a level of LevelScene and the parts a level scene holds, built
    /// inactive for their fields to be set, as the scene's serialized values would be.
    /// </summary>
    public abstract class LevelPartsTest : GameTest
    {
        private static int _Prefabs;

        /// <summary>
        /// The level, the player standing on its ground
        /// </summary>
        protected static LevelScene Level()
        {
            Random.InitState(1); // the same draws whatever ran before
            LevelScene level = BuildLevel();
            Run(0.1f);
            level.StandOnGround();
            Run(0.1f);
            return level;
        }

        /// <summary>
        /// The player leaves the ground and lands on other (top above it, dx along it)
        /// </summary>
        protected static void StandOn(LevelScene level, Collider other, float top, float dx = 0)
        {
            Player player = level.Player;
            player.transform.position = other.transform.position + new Vector3(dx, top + 0.5f, 0);
            LevelScene.Part(player.gameObject, level.Ground);
            Run(0.1f);
            Vector3 point = new Vector3(player.transform.position.x, other.transform.position.y + top, 0);
            LevelScene.Collide(player.gameObject, other, point, Vector3.up);
        }

        /// <summary>
        /// The player walks right (the arrow key) until it is past x, then stops
        /// </summary>
        protected static void WalkTo(LevelScene level, float x)
        {
            EngineLoop.SetAxis("Horizontal", 1);
            RunUntil(() => level.Player.transform.position.x >= x, 10);
            EngineLoop.SetAxis("Horizontal", 0);
            Run(0.3f);
        }

        /// <summary>
        /// Frames until done (at most that many seconds)
        /// </summary>
        protected static void RunUntil(System.Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameTime)
                EngineLoop.Frame();
        }

        protected static GameObject Inactive(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            return go;
        }

        protected static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// A prefab as the asset database holds it, with those components
        /// </summary>
        protected static GameObject Prefab(string name, params System.Type[] components)
        {
            GameObject prefab = new GameObject(name);
            EngineLoop.SetResource("Tests/LevelParts/" + (_Prefabs++), prefab);
            foreach (System.Type type in components)
                prefab.AddComponent(type);
            return prefab;
        }
    }
}
