// Stand-in for Unity's ParticleSystem: no particles, only whether it plays (for a second after Play).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private float m_Duration = 1f;
        private bool m_Playing;
        private float m_Start;

        public bool isPlaying
        {
            get { return m_Playing && Time.time - m_Start < m_Duration; }
        }

        public void Play()
        {
            m_Playing = true;
            m_Start = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
