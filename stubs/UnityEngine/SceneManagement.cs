// Stand-in for the Unity engine: SceneManager, Scene and AsyncOperation (scenes hold no content here). Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// A scene load in progress: progress reaches 0.9, then the load completes once allowSceneActivation is true.
    /// </summary>
    public partial class AsyncOperation : YieldInstruction
    {
        internal float _Progress;
        internal bool _IsDone;

        public float progress { get { return _Progress; } }

        public bool isDone { get { return _IsDone; } }

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public partial struct Scene
    {
        private readonly string _Name;
        private readonly int _BuildIndex;
        private readonly bool _Valid;

        internal Scene(string name, int buildIndex)
        {
            _Name = name;
            _BuildIndex = buildIndex;
            _Valid = true;
        }

        public string name { get { return _Name != null ? _Name : string.Empty; } }

        public int buildIndex { get { return _Valid ? _BuildIndex : -1; } }
    }

    /// <summary>
    /// A load completes at the start of the next frame (an async one a few frames later): it records the
    /// active scene, destroys every root object not kept with DontDestroyOnLoad (Single mode) and raises
    /// sceneLoaded. No content is loaded. Build indexes come from EngineLoop.BuildScenes.
    /// </summary>
    public static partial class SceneManager
    {
        private sealed partial class PendingLoad
        {
            public Scene Scene;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<PendingLoad> _Pending = new List<PendingLoad>();
        private static Scene? _Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// The last scene loaded in Single mode; before any load, the first of EngineLoop.BuildScenes.
        /// </summary>
        public static Scene GetActiveScene()
        {
            if (_Active.HasValue)
                return _Active.Value;
            return EngineLoop.BuildScenes.Count > 0 ? new Scene(EngineLoop.BuildScenes[0], 0) : new Scene(string.Empty, -1);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(ByName(sceneName), mode, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            Queue(ByName(sceneName), mode, operation);
            return operation;
        }

        private static Scene ByName(string sceneName)
        {
            int index = EngineLoop.BuildScenes.IndexOf(sceneName);
            if (index < 0)
            {
                EngineLoop.BuildScenes.Add(sceneName);
                index = EngineLoop.BuildScenes.Count - 1;
            }
            return new Scene(sceneName, index);
        }

        private static void Queue(Scene scene, LoadSceneMode mode, AsyncOperation operation)
        {
            _Pending.Add(new PendingLoad { Scene = scene, Mode = mode, Operation = operation });
        }

        /// <summary>
        /// Moves loads on; called at the start of each frame.
        /// </summary>
        internal static void BeginFrame()
        {
            foreach (PendingLoad load in _Pending.ToArray())
            {
                AsyncOperation op = load.Operation;
                if (op != null && (op._Progress < 0.9f || !op.allowSceneActivation))
                {
                    op._Progress = Math.Min(0.9f, op._Progress + 0.3f);
                    continue;
                }
                _Pending.Remove(load);
                Complete(load);
                if (op != null)
                {
                    op._Progress = 1f;
                    op._IsDone = true;
                }
            }
        }

        private static void Complete(PendingLoad load)
        {
            if (load.Mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine._GameObjects.ToArray())
                {
                    if (!go._Destroyed && go._Transform._Parent == null && !go._IsAsset && !go._KeepOnLoad)
                        Engine.DestroyNow(go);
                }
                _Active = load.Scene;
            }
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
                return;
            try
            {
                handlers(load.Scene, load.Mode);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        internal static void Clear()
        {
            _Pending.Clear();
            _Active = null;
            sceneLoaded = null;
        }
    }
}
