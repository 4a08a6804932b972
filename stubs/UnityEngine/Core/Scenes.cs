// Stand-in for Unity's SceneManager, Scene and AsyncOperation: scenes come from builders the start program registered.
namespace UnityEngine
{
    public class AsyncOperation
    {
        internal float m_progress;
        internal bool m_isDone;

        public float progress
        {
            get { return m_progress; }
        }

        public bool isDone
        {
            get { return m_isDone; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;

        public string name
        {
            get { return m_name; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            Scene s = new Scene();
            s.m_name = EngineHost.s_sceneName;
            return s;
        }

        // The load happens at the start of the next frame: old scene out, new one built and awake, then progress 1.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return EngineHost.LoadSceneAsync(sceneBuildIndex);
        }
    }
}
