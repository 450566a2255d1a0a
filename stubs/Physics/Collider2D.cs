// Stand-in for the engine's 2D colliders: box and circle shapes in world space (following the
// transform's position, rotation and scale), the body they belong to, and the shape tests that
// Physics2D's queries and Rigidbody2D's mass properties use. Colliders never push each other.
using System;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        [SerializeField] bool m_IsTrigger = false;
        [SerializeField] Vector2 m_Offset = Vector2.zero;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        // The nearest Rigidbody2D at or above this object, else null.
        public Rigidbody2D attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parentInternal) {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds {
            get {
                Vector2 min, max;
                WorldBox(out min, out max);
                float z = transform.TransformPoint(m_Offset).z;
                Bounds b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, z), new Vector3(max.x, max.y, z));
                return b;
            }
        }

        internal Vector2 WorldCenter() { return transform.TransformPoint(m_Offset); }

        // ---- shape tests, all in world space (overridden by the shapes) ----
        internal virtual void WorldBox(out Vector2 min, out Vector2 max) { min = max = WorldCenter(); }
        // Area, centroid and the second moment about the centroid per unit mass.
        internal virtual float WorldArea(out Vector2 centroid, out float unitInertia) { centroid = WorldCenter(); unitInertia = 0; return 0; }
        internal virtual bool ContainsPoint(Vector2 p) { return false; }
        internal virtual float DistanceTo(Vector2 p) { return float.PositiveInfinity; }
        // A ray from outside the shape, unit direction: entry distance and outward normal.
        internal virtual bool RayEntry(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal) { distance = 0; normal = Vector2.zero; return false; }
    }

    public class BoxCollider2D : Collider2D {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The box in world space: centre c and the images of its half axes (a parallelogram in
        // general, a turned rectangle unless a parent is scaled unevenly and turned).
        void Shape(out Vector2 c, out Vector2 ax, out Vector2 ay) {
            c = WorldCenter();
            ax = transform.TransformVector(new Vector3(m_Size.x * 0.5f, 0, 0));
            ay = transform.TransformVector(new Vector3(0, m_Size.y * 0.5f, 0));
        }

        // Coordinates of world vector q in the box's half-axis frame; false if the box is flat.
        static bool ToLocal(Vector2 ax, Vector2 ay, Vector2 q, out float s, out float t) {
            float det = ax.x * ay.y - ay.x * ax.y;
            if (Math.Abs(det) < 1e-12f) { s = t = 0; return false; }
            s = (ay.y * q.x - ay.x * q.y) / det;
            t = (-ax.y * q.x + ax.x * q.y) / det;
            return true;
        }

        internal override void WorldBox(out Vector2 min, out Vector2 max) {
            Shape(out Vector2 c, out Vector2 ax, out Vector2 ay);
            float ex = Math.Abs(ax.x) + Math.Abs(ay.x), ey = Math.Abs(ax.y) + Math.Abs(ay.y);
            min = new Vector2(c.x - ex, c.y - ey);
            max = new Vector2(c.x + ex, c.y + ey);
        }

        internal override float WorldArea(out Vector2 centroid, out float unitInertia) {
            Shape(out centroid, out Vector2 ax, out Vector2 ay);
            unitInertia = (ax.sqrMagnitude + ay.sqrMagnitude) / 3f; // (w² + h²) / 12 with w = 2|ax|, h = 2|ay|
            return 4f * Math.Abs(ax.x * ay.y - ay.x * ax.y);
        }

        internal override bool ContainsPoint(Vector2 p) {
            Shape(out Vector2 c, out Vector2 ax, out Vector2 ay);
            if (!ToLocal(ax, ay, p - c, out float s, out float t)) return false;
            const float eps = 1e-5f;
            return Math.Abs(s) <= 1 + eps && Math.Abs(t) <= 1 + eps;
        }

        internal override float DistanceTo(Vector2 p) {
            if (ContainsPoint(p)) return 0;
            Shape(out Vector2 c, out Vector2 ax, out Vector2 ay);
            Vector2 a = c - ax - ay, b = c + ax - ay, d = c + ax + ay, e = c - ax + ay;
            return Mathf.Min(SegmentDistance(p, a, b), SegmentDistance(p, b, d), SegmentDistance(p, d, e), SegmentDistance(p, e, a));
        }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b) {
            Vector2 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float k = len2 > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0;
            return (p - (a + ab * k)).magnitude;
        }

        internal override bool RayEntry(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal) {
            distance = 0; normal = Vector2.zero;
            Shape(out Vector2 c, out Vector2 ax, out Vector2 ay);
            if (!ToLocal(ax, ay, origin - c, out float os, out float ot)) return false;
            ToLocal(ax, ay, dir, out float ds, out float dt);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int enterAxis = -1; float enterSign = 0;
            float[] o = { os, ot }, d = { ds, dt };
            for (int i = 0; i < 2; i++) {
                if (Math.Abs(d[i]) < 1e-12f) {
                    if (Math.Abs(o[i]) > 1) return false;
                    continue;
                }
                float t1 = (-1 - o[i]) / d[i], t2 = (1 - o[i]) / d[i];
                float sign = -1;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1; }
                if (t1 > tMin) { tMin = t1; enterAxis = i; enterSign = sign; }
                if (t2 < tMax) tMax = t2;
            }
            if (enterAxis < 0 || tMin > tMax || tMin < 0) return false;
            distance = tMin;
            // The outward normal of a face is the gradient of that local coordinate.
            Vector2 grad = enterAxis == 0 ? new Vector2(ay.y, -ay.x) : new Vector2(-ax.y, ax.x);
            float det = ax.x * ay.y - ay.x * ax.y;
            normal = (grad * (enterSign / det)).normalized;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal float WorldRadius() {
            Vector3 s = transform.lossyScale;
            return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        internal override void WorldBox(out Vector2 min, out Vector2 max) {
            Vector2 c = WorldCenter();
            float r = WorldRadius();
            min = new Vector2(c.x - r, c.y - r);
            max = new Vector2(c.x + r, c.y + r);
        }

        internal override float WorldArea(out Vector2 centroid, out float unitInertia) {
            centroid = WorldCenter();
            float r = WorldRadius();
            unitInertia = 0.5f * r * r;
            return Mathf.PI * r * r;
        }

        internal override bool ContainsPoint(Vector2 p) {
            float r = WorldRadius();
            return (p - WorldCenter()).sqrMagnitude <= r * r * (1 + 1e-5f);
        }

        internal override float DistanceTo(Vector2 p) {
            return Math.Max(0, (p - WorldCenter()).magnitude - WorldRadius());
        }

        internal override bool RayEntry(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal) {
            distance = 0; normal = Vector2.zero;
            Vector2 c = WorldCenter();
            float r = WorldRadius();
            Vector2 m = origin - c;
            float b = Vector2.Dot(m, dir), cc = m.sqrMagnitude - r * r;
            if (b > 0 || r <= 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            distance = Math.Max(0, -b - (float)Math.Sqrt(disc));
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }
}
