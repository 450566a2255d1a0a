// Stand-in for the engine's 2D physics world: the fixed step that integrates every body, and the
// ray, circle and point queries over the enabled colliders of the scene, filtered by layer mask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct RaycastHit2D {
        Collider2D m_Collider;
        Vector2 m_Point, m_Normal;
        float m_Distance, m_Fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction) {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance; m_Fraction = fraction;
        }

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public float fraction { get { return m_Fraction; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public static class Physics2D {
        const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Called by the player loop once per fixed step, after the FixedUpdate messages.
        internal static void Step(float dt) {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) {
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            }
        }

        // Enabled colliders on active scene objects whose layer is in the mask.
        static List<Collider2D> Candidates(int layerMask) {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) {
                if (c.enabled && !c.destroyed && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            }
            return list;
        }

        // Every collider the ray meets within distance, nearest first. A ray that starts inside a
        // collider hits it at distance 0 at the origin; a zero direction finds the colliders that
        // contain the origin.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            float length = direction.magnitude;
            Vector2 dir = length > 1e-9f ? direction / length : Vector2.zero;
            if (distance < 0) distance = 0;
            foreach (Collider2D c in Candidates(layerMask)) {
                if (c.ContainsPoint(origin)) {
                    hits.Add(new RaycastHit2D(c, origin, -dir, 0, 0));
                } else if (length > 1e-9f && c.RayEntry(origin, dir, out float d, out Vector2 n) && d <= distance) {
                    hits.Add(new RaycastHit2D(c, origin + dir * d, n, d, float.IsInfinity(distance) ? 0 : (distance > 0 ? d / distance : 0)));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) {
            foreach (Collider2D c in Candidates(layerMask)) {
                if (c.DistanceTo(point) <= radius) return c;
            }
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask)) {
                if (c.DistanceTo(point) <= radius) list.Add(c);
            }
            return list.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) {
            foreach (Collider2D c in Candidates(layerMask)) {
                if (c.ContainsPoint(point)) return c;
            }
            return null;
        }
    }
}
