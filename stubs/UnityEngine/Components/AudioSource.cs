// Stand-in for Unity's AudioSource: Play prints "[sound] <clip> <volume>".
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = value; }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            EngineHost.Print("[sound] " + clip.name + " " + m_Volume.ToString(CultureInfo.InvariantCulture));
        }

        // Nothing keeps playing: Play only prints.
        public void Stop()
        {
        }
    }
}
