// Stand-in for the engine's CanvasGroup: alpha, interactable and blocksRaycasts for the UI objects
// at and below it. Selectables below a group that is not interactable ignore clicks; a group that
// does not block raycasts lets the pointer through, so nothing at or below it gets pointer events.
namespace UnityEngine {
    public sealed class CanvasGroup : Behaviour {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        // True unless an enabled group on the object or above it has the flag off.
        internal static bool ChainAllows(GameObject go, bool blocking) {
            for (Transform t = go.transform; t != null; t = t.parent) {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>()) {
                    if (g.enabled && !(blocking ? g.m_BlocksRaycasts : g.m_Interactable)) return false;
                }
            }
            return true;
        }
    }
}
