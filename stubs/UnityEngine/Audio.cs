// The engine stand-in (UnityEngine): audio. Sounds play silently; a source counts as playing for its clip's length (real time).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float m_Length;

        internal AudioClip() { }

        public float length { get { return m_Length; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            // A frequency of zero or less gives a length of 0 here, whereas Unity's Create throws
            // for a frequency that is not positive.
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private bool m_Paused;
        [System.NonSerialized] private float m_StartedAt;
        [System.NonSerialized] private float m_PlayedBeforePause;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public bool playOnAwake { get; set; } = true;

        // Seconds into the clip.
        public float time
        {
            // Time can only be read here, whereas setting it in Unity seeks within the clip.
            get
            {
                if (!m_Playing || clip == null) return 0f;
                // A negative pitch still moves time forward here, because of Mathf.Abs, whereas
                // Unity plays the clip backwards.
                float t = m_PlayedBeforePause + (m_Paused ? 0f : (Time.realtimeSinceStartup - m_StartedAt) * Mathf.Abs(pitch));
                return loop && clip.length > 0f ? Mathf.Repeat(t, clip.length) : Mathf.Min(t, clip.length);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || clip == null) return false;
                if (loop) return true;
                float t = m_PlayedBeforePause + (Time.realtimeSinceStartup - m_StartedAt) * Mathf.Abs(pitch);
                if (t < clip.length) return true;
                m_Playing = false;
                return false;
            }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_Paused = false;
            m_PlayedBeforePause = 0f;
            m_StartedAt = Time.realtimeSinceStartup;
        }

        public void Stop() { m_Playing = false; m_Paused = false; }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PlayedBeforePause += (Time.realtimeSinceStartup - m_StartedAt) * Mathf.Abs(pitch);
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartedAt = Time.realtimeSinceStartup;
        }

        // A one-shot sound is mixed in beside the source's clip; it is silent here and changes nothing.
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}
