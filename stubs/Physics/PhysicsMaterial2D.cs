// Stand-in for the engine's 2D physics material: an asset that bodies hold; nothing collides here,
// so it carries no values.
namespace UnityEngine {
    public class PhysicsMaterial2D : Object {
        public PhysicsMaterial2D() { }
    }
}
