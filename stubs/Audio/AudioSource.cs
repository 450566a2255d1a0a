// Stand-in for the engine's audio sources and listener: a playing source advances through its clip by unscaled time times pitch.
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioListener : Behaviour {
        // While true no source advances (they stay playing, held where they are).
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour {
        static readonly List<AudioSource> sources = new List<AudioSource>();

        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop = false;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_BypassEffects = false;
        [SerializeField] bool m_BypassListenerEffects = false;
        [SerializeField] bool m_BypassReverbZones = false;
        enum State { Stopped, Playing, Paused }
        State state = State.Stopped;
        float position;

        public AudioSource() { sources.Add(this); }

        public AudioClip clip {
            get { return m_Clip; }
            set {
                if (ReferenceEquals(value, m_Clip)) return;
                m_Clip = value;
                state = State.Stopped;
                position = 0f;
            }
        }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool bypassEffects { get { return m_BypassEffects; } set { m_BypassEffects = value; } }
        public bool bypassListenerEffects { get { return m_BypassListenerEffects; } set { m_BypassListenerEffects = value; } }
        public bool bypassReverbZones { get { return m_BypassReverbZones; } set { m_BypassReverbZones = value; } }

        // Seconds into the clip.
        public float time {
            get { return position; }
            set { position = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length); }
        }

        // A paused source is not playing; one held by AudioListener.pause is.
        public bool isPlaying { get { return state == State.Playing && m_Clip != null; } }

        // Plays from the current time (from the start once the clip has run out).
        public void Play() {
            if (m_Clip == null || gameObject.isAsset) return;
            if (!isActiveAndEnabled) {
                Debug.LogWarning("AudioSource on " + name + " is disabled or inactive, so it can't play");
                return;
            }
            if (position >= m_Clip.length) position = 0f;
            state = State.Playing;
        }
        public void Pause() { if (state == State.Playing) state = State.Paused; }
        public void UnPause() { if (state == State.Paused) state = State.Playing; }
        public void Stop() {
            state = State.Stopped;
            position = 0f;
        }

        // Called by the engine once a frame with the unscaled frame time.
        internal static void AdvanceAll(float dt) {
            sources.RemoveAll(s => s.destroyed);
            if (AudioListener.pause) return;
            foreach (AudioSource s in sources.ToArray()) s.Advance(dt);
        }

        void Advance(float dt) {
            if (state != State.Playing) return;
            if (m_Clip == null || !isActiveAndEnabled) { Stop(); return; }
            float length = m_Clip.length;
            position += dt * m_Pitch;
            if (position >= 0f && position < length) return;
            if (m_Loop && length > 0f) {
                position %= length;
                if (position < 0f) position += length;
            } else {
                Stop();
            }
        }
    }
}
