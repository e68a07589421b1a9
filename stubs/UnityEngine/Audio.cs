// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    // Plays nothing; holds the clip and whether it was told to play.
    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        bool m_isPlaying;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        public void Play()
        {
            m_isPlaying = m_clip != null;
        }

        public void Stop()
        {
            m_isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
