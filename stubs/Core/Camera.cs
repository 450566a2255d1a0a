// Stand-in for the engine's orthographic camera: Camera.main, size, aspect and the conversions
// between screen pixels, viewport and world points. Nothing is rendered.
namespace UnityEngine {
    public class Camera : Behaviour {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] RenderTexture m_TargetTexture;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        /// <summary>
        /// Always Screen.width over Screen.height and ignores targetTexture; Unity's aspect can
        /// also be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main {
            get {
                foreach (GameObject go in Engine.SceneObjects()) {
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy) {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Only orthographic projection is done; Unity also handles perspective cameras.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport) {
            Vector3 local = new Vector3((viewport.x - 0.5f) * 2f * m_OrthographicSize * aspect, (viewport.y - 0.5f) * 2f * m_OrthographicSize, viewport.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen) {
            return ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 world) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(local.x / (2f * m_OrthographicSize * aspect) + 0.5f, local.y / (2f * m_OrthographicSize) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world) {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
