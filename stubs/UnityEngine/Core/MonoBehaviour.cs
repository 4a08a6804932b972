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

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.m_done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineHost.StopRoutines(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopRoutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }
    }
}
