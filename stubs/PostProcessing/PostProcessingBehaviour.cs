// Stand-in for the post-processing stack's camera behaviour: it holds the profile; no effect is rendered.
namespace UnityEngine.PostProcessing {
    public class PostProcessingBehaviour : MonoBehaviour {
        public PostProcessingProfile profile;
    }
}
