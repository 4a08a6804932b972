// Stand-in for Unity's AudioSource: Play prints "[sound] <clip> <volume>"; it counts as playing for the clip's length unless it loops.
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool m_Playing;
        private float m_Start;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = value; }
        }

        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || Time.time - m_Start < clip.length); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Start = Time.time;
            EngineHost.Print("[sound] " + clip.name + " " + m_Volume.ToString(CultureInfo.InvariantCulture));
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
