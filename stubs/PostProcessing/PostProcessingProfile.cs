// Stand-in for the post-processing stack's profile asset and its chromatic aberration model: they hold the values the game sets.
namespace UnityEngine.PostProcessing {
    public class PostProcessingProfile : Object {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();

        public PostProcessingProfile() { }
    }

    public class ChromaticAberrationModel {
        public struct Settings {
            public float intensity;
        }

        Settings m_Settings;

        public bool enabled { get; set; }
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }
}
