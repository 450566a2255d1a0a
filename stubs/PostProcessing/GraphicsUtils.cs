// Stand-in for the post-processing stack's graphics helpers: only Destroy, which destroys an object at once.
namespace UnityEngine.PostProcessing {
    public static class GraphicsUtils {
        public static void Destroy(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }
    }
}
