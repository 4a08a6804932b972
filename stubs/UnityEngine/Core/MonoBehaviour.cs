// Stand-in for Unity's MonoBehaviour: coroutines and Invoke; the engine calls its messages (Awake, Start, Update...).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartRoutine(this, routine);
        }

        // Nothing calls Invoke, so no call is ever pending to cancel.
        public void CancelInvoke(string methodName)
        {
        }
    }
}
