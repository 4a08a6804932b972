// Stand-in for Unity's Coroutine, WaitForSeconds and WaitForEndOfFrame; EngineHost steps them each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_frame;
        internal bool m_done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
