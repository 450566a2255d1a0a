// Stand-in for the engine's particle systems: no simulation; it knows whether it plays, counts emitted particles, holds main-module values.
namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] float m_StartLifetimeMultiplier = 5f;
        [SerializeField] float m_StartSpeedMultiplier = 5f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_PlayOnAwake = true;
        bool? playing;
        int emitted;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public float startLifetimeMultiplier { get { return m_StartLifetimeMultiplier; } set { m_StartLifetimeMultiplier = value; } }
        public float startSpeedMultiplier { get { return m_StartSpeedMultiplier; } set { m_StartSpeedMultiplier = value; } }
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = Mathf.Max(0, value); } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public MainModule main { get { return new MainModule(this); } }

        // A system in the scene plays from when its object wakes if playOnAwake, until Play or Stop
        // says otherwise; prefab assets and inactive objects never play.
        public bool isPlaying {
            get {
                if (destroyed || gameObject.isAsset || !gameObject.activeInHierarchy) return false;
                return playing ?? m_PlayOnAwake;
            }
        }

        // Stand-in counter: every particle passed to Emit since the system was made.
        public int particleCount { get { return emitted; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }
        ParticleSystem[] Systems(bool withChildren) {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Emit(int count) { if (count > 0) emitted += count; }

        // No particles are simulated, so there are none alive to read or to replace.
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }

        public struct MainModule {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
            public float startLifetimeMultiplier { get { return system.startLifetimeMultiplier; } set { system.startLifetimeMultiplier = value; } }
            public float startSpeedMultiplier { get { return system.startSpeedMultiplier; } set { system.startSpeedMultiplier = value; } }
            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
            public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
        }

        public struct Particle {
            Vector3 m_Position;
            Vector3 m_Velocity;
            public Vector3 position { get { return m_Position; } set { m_Position = value; } }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        }
    }
}
