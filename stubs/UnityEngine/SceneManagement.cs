// Stand-in for the Unity engine: scenes (registered builders, not files), SceneManager and AsyncOperation.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A scene load: progress rises over a few frames and stops at 0.9 while allowSceneActivation is false.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_SceneName;
        internal float m_Progress;
        bool m_Done;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_Progress = 1;
            m_Done = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return EngineHost.s_SceneNames.TryGetValue(m_Handle, out string n) ? n : ""; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(EngineHost.s_ActiveScene); }

        /// <summary>Loads at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName)
        {
            AsyncOperation op = LoadSceneAsync(sceneName);
            if (op != null) op.m_Progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation { m_SceneName = sceneName };
            EngineHost.s_Loads.Add(op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null)
            {
                Debug.LogError("MoveGameObjectToScene: only root GameObjects can be moved.");
                return;
            }
            // The handle is not checked here. Unity throws an ArgumentException when the target
            // scene is invalid or not loaded.
            go.m_Scene = scene.handle;
        }

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next)
        {
            if (activeSceneChanged == null) return;
            foreach (UnityAction<Scene, Scene> handler in activeSceneChanged.GetInvocationList())
            {
                try { handler(previous, next); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearEvents() { activeSceneChanged = null; }
    }
}
