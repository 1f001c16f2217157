// Stand-in for Unity's AudioSource and AudioListener: silent, play state and settings only.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        const float FrameTime = 1f / 60f; // unscaled length of one engine frame
        bool m_Playing;
        int m_StartFrame;
        float m_Offset;

        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_MaxDistance = 500f;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }

        // Nothing is heard. A source plays from Play until Stop; a non-looping one also ends once its
        // clip's length (at its pitch) has passed in unscaled frame time, as audio ignores timeScale.
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (loop || clip == null) return m_Playing;
                float elapsed = m_Offset + (Time.frameCount - m_StartFrame) * FrameTime * System.Math.Abs(pitch);
                if (elapsed >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_StartFrame = Time.frameCount;
            m_Offset = 0f;
        }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity, which holds the start
        /// back by that many samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; }
        public void Pause()
        {
            if (!isPlaying) return;
            m_Offset += (Time.frameCount - m_StartFrame) * FrameTime * System.Math.Abs(pitch);
            m_Playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        /// <summary>
        /// This gives zeros of any length, unlike Unity, which fills it from the heard audio and
        /// wants a power of two from 64 to 8192.
        /// </summary>
        public static float[] GetSpectrumData(int numSamples, int channel, FFTWindow window) => new float[numSamples];
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            if (samples != null) System.Array.Clear(samples, 0, samples.Length);
        }
    }
}
