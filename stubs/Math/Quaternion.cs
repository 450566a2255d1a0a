// Stand-in for the engine's Quaternion (3D rotations; Euler order Z, then X, then Y, about world axes).
using System;
using System.Globalization;

namespace UnityEngine {
    public struct Quaternion : IEquatable<Quaternion> {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis) {
            float m = axis.magnitude;
            if (m < 1e-9f) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)(Math.Sin(half) / m);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Rotate about world Z by z, then world X by x, then world Y by y: q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z) {
            double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(sx * cy * cz + cx * sy * sz),
                (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz),
                (float)(cx * cy * cz + sx * sy * sz));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles {
            get {
                double qx = x, qy = y, qz = z, qw = w;
                double n = qx * qx + qy * qy + qz * qz + qw * qw;
                double s = n > 0 ? 2.0 / n : 0.0;
                // Rotation matrix entries needed for R = Ry * Rx * Rz.
                double r00 = 1 - s * (qy * qy + qz * qz);
                double r01 = s * (qx * qy - qw * qz);
                double r02 = s * (qx * qz + qw * qy);
                double r10 = s * (qx * qy + qw * qz);
                double r11 = 1 - s * (qx * qx + qz * qz);
                double r12 = s * (qy * qz - qw * qx);
                double r22 = 1 - s * (qx * qx + qy * qy);
                double cosX = Math.Sqrt(r10 * r10 + r11 * r11);
                double ax, ay, az;
                if (cosX > 1e-6) {
                    ax = Math.Atan2(-r12, cosX);
                    ay = Math.Atan2(r02, r22);
                    az = Math.Atan2(r10, r11);
                } else if (r12 < 0) {
                    ax = Math.PI / 2;
                    ay = Math.Atan2(r01, r00);
                    az = 0;
                } else {
                    ax = -Math.PI / 2;
                    ay = Math.Atan2(-r01, r00);
                    az = 0;
                }
                return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
            }
            set {
                this = Euler(value);
            }
        }

        /// <summary>
        /// Angles here always land in [0, 360). Unity's getter instead leaves angles just under 0
        /// (within about 0.0057 degrees) negative and turns angles just under 360 into small
        /// negatives, so the two can differ near 0.
        /// </summary>
        private static float WrapDegrees(double radians) {
            float d = (float)(radians * (180.0 / Math.PI)) % 360f;
            if (d < 0f) d += 360f;
            if (d >= 360f) d = 0f;
            return d + 0f;
        }

        public static Quaternion Inverse(Quaternion q) {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // v' = v + 2w(u x v) + 2u x (u x v), for a unit quaternion (u, w).
        public static Vector3 operator *(Quaternion q, Vector3 v) {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object obj) => obj is Quaternion other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
