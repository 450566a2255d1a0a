// Stand-in for the engine's UI layout rebuilder: there is no layout engine, so a rebuild does nothing.
namespace UnityEngine.UI {
    public class LayoutRebuilder {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
