// Stand-in for the engine's meshes, immediate drawing and gizmos: meshes hold arrays, DrawMeshNow only counts, gizmos do nothing.
namespace UnityEngine {
    public sealed class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Color[] m_Colors = new Color[0];
        Vector2[] m_UV = new Vector2[0];

        public Mesh() { }

        // Like the engine, the getters and setters copy the arrays.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
    }

    public static class Graphics {
        // Nothing is drawn.
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) {
            if (mesh == null) throw new System.ArgumentNullException("mesh");
        }
    }

    public static class Gizmos {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
