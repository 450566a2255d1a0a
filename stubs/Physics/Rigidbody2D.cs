// Stand-in for the engine's 2D rigid bodies: mass properties from the attached colliders, forces
// and impulses at points, drag, and semi-implicit Euler integration that moves the body's own
// transform once per fixed step (there is no gravity and no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component {
        const float MinMass = 0.0001f;

        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseAutoMass = false;
        [SerializeField] float m_Drag = 0f;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] PhysicsMaterial2D m_SharedMaterial;

        // Runtime state: not copied by Instantiate.
        Vector2 linearVelocity;
        float angularVelocityDeg;
        Vector2 pendingForce;
        float pendingTorque;

        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public bool useAutoMass { get { return m_UseAutoMass; } set { m_UseAutoMass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public PhysicsMaterial2D sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

        // With useAutoMass the mass is the area of the non-trigger colliders (density 1).
        public float mass {
            get { return Shape().mass; }
            set { m_Mass = Mathf.Clamp(value, MinMass, 1000000f); }
        }

        public Vector2 velocity { get { return linearVelocity; } set { linearVelocity = value; } }
        public float angularVelocity { get { return angularVelocityDeg; } set { angularVelocityDeg = value; } }

        public Vector2 position {
            get { return transform.position; }
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        public float rotation {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        // In the body's transform's local space: transform.TransformPoint(centerOfMass) is the world centre.
        public Vector2 centerOfMass { get { return transform.InverseTransformPoint(Shape().center); } }

        public Vector2 GetPointVelocity(Vector2 point) {
            Vector2 r = point - Shape().center;
            float w = angularVelocityDeg * Mathf.Deg2Rad;
            return linearVelocity + new Vector2(-w * r.y, w * r.x);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            MassData m = Shape();
            Vector2 r = position - m.center;
            float torque = r.x * force.y - r.y * force.x;
            if (mode == ForceMode2D.Force) {
                pendingForce += force;
                pendingTorque += torque;
            } else {
                linearVelocity += force / m.mass;
                angularVelocityDeg += torque / m.inertia * Mathf.Rad2Deg;
            }
        }

        // ---- mass properties ----

        internal struct MassData {
            public float mass, inertia;
            public Vector2 center; // world
        }

        // The enabled, non-trigger colliders on active objects whose nearest body is this one.
        internal List<Collider2D> OwnColliders() {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in gameObject.GetComponentsInChildren<Collider2D>()) {
                if (c.enabled && !c.isTrigger && c.attachedRigidbody == this) list.Add(c);
            }
            return list;
        }

        // Mass, world centre of mass and rotational inertia about it (each collider takes its
        // share of the mass by area). Without colliders: the set mass at the transform's origin,
        // turning like a unit square of that mass.
        internal MassData Shape() {
            List<Collider2D> colliders = OwnColliders();
            float total = 0;
            Vector2 weighted = Vector2.zero;
            float[] areas = new float[colliders.Count], units = new float[colliders.Count];
            Vector2[] centroids = new Vector2[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) {
                areas[i] = colliders[i].WorldArea(out centroids[i], out units[i]);
                total += areas[i];
                weighted += centroids[i] * areas[i];
            }
            MassData m = new MassData();
            if (total <= 0) {
                m.mass = Math.Max(m_Mass, MinMass);
                m.center = transform.position;
                m.inertia = m.mass / 6f;
                return m;
            }
            m.mass = m_UseAutoMass ? Math.Max(total, MinMass) : Math.Max(m_Mass, MinMass);
            m.center = weighted / total;
            float inertia = 0;
            for (int i = 0; i < colliders.Count; i++) {
                float share = m.mass * areas[i] / total;
                inertia += share * (units[i] + (centroids[i] - m.center).sqrMagnitude);
            }
            m.inertia = inertia > 1e-9f ? inertia : m.mass / 6f;
            return m;
        }

        // ---- integration ----

        internal void Integrate(float dt) {
            if (m_BodyType == RigidbodyType2D.Static) { pendingForce = Vector2.zero; pendingTorque = 0; return; }
            MassData m = Shape();
            if (m_BodyType == RigidbodyType2D.Dynamic) {
                linearVelocity += pendingForce * (dt / m.mass);
                angularVelocityDeg += pendingTorque / m.inertia * dt * Mathf.Rad2Deg;
                linearVelocity *= 1f / (1f + dt * m_Drag);
                angularVelocityDeg *= 1f / (1f + dt * m_AngularDrag);
            }
            pendingForce = Vector2.zero;
            pendingTorque = 0;
            if (linearVelocity.x == 0 && linearVelocity.y == 0 && angularVelocityDeg == 0) return;

            // Move the centre of mass, turn about it, and carry the transform along.
            float turn = angularVelocityDeg * dt;
            Vector3 pos = transform.position;
            Vector2 arm = (Vector2)pos - m.center;
            float a = turn * Mathf.Deg2Rad, cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            Vector2 newArm = new Vector2(arm.x * cos - arm.y * sin, arm.x * sin + arm.y * cos);
            Vector2 newCenter = m.center + linearVelocity * dt;
            transform.position = new Vector3(newCenter.x + newArm.x, newCenter.y + newArm.y, pos.z);
            if (turn != 0) transform.rotation = Unit(Quaternion.Euler(0, 0, turn) * transform.rotation);
        }

        // Renormalised, so that turning every step does not let the rotation's length drift.
        internal static Quaternion Unit(Quaternion q) {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
        }
    }
}
