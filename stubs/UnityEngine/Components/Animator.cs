// Stand-in for Unity's Animator: the current state by name; a state the host gave a length to turns into its next state after that much game time.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private int m_Name;

        internal AnimatorStateInfo(int shortNameHash)
        {
            m_Name = shortNameHash;
        }

        public int shortNameHash
        {
            get { return m_Name; }
        }
    }

    public class Animator : Behaviour
    {
        private class Timing
        {
            public float length;
            public string next;
        }

        private Dictionary<string, Timing> m_Timings = new Dictionary<string, Timing>();
        private string m_State;
        private float m_StateStart;

        // Host (start program) setter, not a Unity API: after `length` seconds in `state` the Animator is in `next`.
        public void SetState(string state, float length, string next)
        {
            Timing timing = new Timing();
            timing.length = length;
            timing.next = next;
            m_Timings[state] = timing;
        }

        // Host read, for `show`: the state now (null before any Play).
        public string CurrentState
        {
            get
            {
                Timing timing;
                while (m_State != null && m_Timings.TryGetValue(m_State, out timing) && timing.length > 0f
                    && Time.time - m_StateStart >= timing.length)
                {
                    m_StateStart += timing.length;
                    m_State = timing.next;
                }
                return m_State;
            }
        }

        public void Play(string stateName)
        {
            m_State = stateName;
            m_StateStart = Time.time;
        }

        // No transitions here read the parameters.
        public void SetBool(string name, bool value)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(StringToHash(CurrentState ?? ""));
        }

        // CRC-32 of the name, as Unity's.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }
    }
}
