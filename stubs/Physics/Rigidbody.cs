// Stand-in for the engine's 3D rigid bodies, for the wheel example: angular velocity (radians per
// second, world space) driven by torques, with angular drag and a speed cap; each fixed step turns
// the body's transform. It does not translate. Force and Impulse torques use a unit inertia.
using System;

namespace UnityEngine {
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component {
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] float m_MaxAngularVelocity = 7f;

        Vector3 angularVel;
        Vector3 pendingAngularAccel; // world, radians per second squared, applied at the next step

        public Vector3 angularVelocity { get { return angularVel; } set { angularVel = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(0, value); } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = Math.Max(0, value); } }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            switch (mode) {
                case ForceMode.Force: case ForceMode.Acceleration: pendingAngularAccel += torque; break;
                default: angularVel += torque; break;
            }
        }

        // Torque given in the body's local axes.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        internal void Integrate(float dt) {
            angularVel += pendingAngularAccel * dt;
            pendingAngularAccel = Vector3.zero;
            angularVel *= 1f / (1f + dt * m_AngularDrag);
            float speed = angularVel.magnitude;
            if (speed > m_MaxAngularVelocity) { angularVel *= m_MaxAngularVelocity / speed; speed = m_MaxAngularVelocity; }
            if (speed > 0) transform.rotation = Rigidbody2D.Unit(Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVel / speed) * transform.rotation);
        }
    }

    public static class Physics {
        // Called by the player loop once per fixed step, after the FixedUpdate messages.
        internal static void Step(float dt) {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            }
        }
    }
}
