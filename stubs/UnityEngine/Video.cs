// Stand-in for the Unity engine (UnityEngine.Video): not the real engine; just what the game code calls.

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2
    }

    // Decodes nothing: the video is blank. While it plays, its frame advances with the frames the
    // engine runs, at 30 video frames a second. Prepare is done on the next frame.
    public class VideoPlayer : Behaviour
    {
        VideoSource m_source;
        string m_url;
        RenderTexture m_targetTexture;
        VideoAudioOutputMode m_audioOutputMode = VideoAudioOutputMode.Direct;
        int m_preparedFrame = -1;
        const int FramesPerSecond = 30;
        long m_playedFrames;
        int m_playingSince = -1;

        public VideoSource source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        public string url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        public VideoAudioOutputMode audioOutputMode
        {
            get { return m_audioOutputMode; }
            set { m_audioOutputMode = value; }
        }

        public bool isPrepared
        {
            get { return m_preparedFrame >= 0 && Time.frameCount > m_preparedFrame; }
        }

        public long frame
        {
            get { return m_playedFrames + (m_playingSince < 0 ? 0 : (Time.frameCount - m_playingSince) * FramesPerSecond / 60); }
        }

        public void Prepare()
        {
            if (m_preparedFrame < 0)
            {
                m_preparedFrame = Time.frameCount;
            }
        }

        public void Play()
        {
            Prepare();
            if (m_playingSince < 0)
            {
                m_playingSince = Time.frameCount;
            }
        }

        public void Pause()
        {
            m_playedFrames = frame;
            m_playingSince = -1;
        }

        public void Stop()
        {
            m_preparedFrame = -1;
            m_playedFrames = 0;
            m_playingSince = -1;
        }
    }
}
