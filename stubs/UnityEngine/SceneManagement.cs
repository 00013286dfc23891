// A plain stand-in of UnityEngine.SceneManagement (for running the game without Unity): scenes are builder actions the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class SceneManager
    {
        static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(int, LoadSceneMode, AsyncOperation)>();

        /// <summary>Stand-in: the host registers the action that builds a scene's objects.</summary>
        public static void RegisterScene(int build_index, Action build) => _scenes[build_index] = build;

        /// <summary>Destroys every scene object now, then builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex, LoadSceneMode.Single);

        /// <summary>The scene is built at the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!Exists(sceneBuildIndex)) return null;
            var op = new AsyncOperation();
            _pending.Add((sceneBuildIndex, mode, op));
            return op;
        }

        static bool Exists(int index)
        {
            if (_scenes.ContainsKey(index)) return true;
            Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (!Exists(index)) return;
            if (mode == LoadSceneMode.Single) EngineLoop.DestroyScene();
            EngineLoop.Batch(_scenes[index]);
        }

        internal static void RunPendingLoads()
        {
            var loads = _pending.ToArray();
            _pending.Clear();
            foreach (var (index, mode, op) in loads) { Load(index, mode); op.isDone = true; }
        }

        internal static void Reset() { _scenes.Clear(); _pending.Clear(); }
    }
}
