// Stand-in for the engine's renderers: nothing is drawn; they hold enabled, sorting order, materials (own copy on reading material), sprite, colour.
namespace UnityEngine {
    public class Renderer : Component {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder = 0;
        [SerializeField] Material m_SharedMaterial;
        Material ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

        // The first read gives this renderer a copy of its shared material (which then becomes its
        // shared material); later reads give that copy until another material is assigned.
        public Material material {
            get {
                if (ownMaterial == null || !ReferenceEquals(ownMaterial, m_SharedMaterial)) {
                    Material copy = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material { name = "Default-Material" };
                    copy.name += " (Instance)";
                    m_SharedMaterial = ownMaterial = copy;
                }
                return ownMaterial;
            }
            set { m_SharedMaterial = ownMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class Sprite : Object {
        Sprite() { }
    }
}
