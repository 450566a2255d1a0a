// Stand-in for the engine's textures: sizes only, no pixels.
namespace UnityEngine {
    /// <summary>
    /// RenderTexture's constructor only stores width, height and depth through plain setters;
    /// nothing else is created.
    /// </summary>
    public class Texture : Object {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class RenderTexture : Texture {
        [SerializeField] int m_Depth;

        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) {
            this.width = width;
            this.height = height;
            m_Depth = depth;
        }

        public int depth { get { return m_Depth; } set { m_Depth = value; } }
    }
}
