// Stand-in for the engine's audio clips: the sizes of a decoded sound, no samples are kept.
namespace UnityEngine {
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object {
        [SerializeField] float m_Length;
        [SerializeField] int m_Samples;
        [SerializeField] int m_Frequency;
        [SerializeField] int m_Channels;

        AudioClip() { }
        /// <summary>
        /// There is no AudioClip.Create; clips come from this internal constructor.
        /// </summary>
        internal AudioClip(string name, float length, int samples, int frequency, int channels) {
            this.name = name;
            m_Length = length;
            m_Samples = samples;
            m_Frequency = frequency;
            m_Channels = channels;
        }

        public float length { get { return m_Length; } }
        public int samples { get { return m_Samples; } }
        public int frequency { get { return m_Frequency; } }
        public int channels { get { return m_Channels; } }
    }
}
