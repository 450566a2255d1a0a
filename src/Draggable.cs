/*
 * Pulls a touched object toward its touch point. While a PersistentTouch is held, each LateUpdate
 * steers the root rigidbody's velocity toward the touch. It also calls Util.TorqueTo toward the
 * angle that would point the drag point nearest the pull direction at the touch, and draws a line
 * from the drag points' center to the touch. A touch that is no longer alive releases the object
 * first and records the release time read by timeSinceReleased. Subclasses change the line color
 * and torque gains through the virtual getters.
 */
using UnityEngine;

public class Draggable : MonoBehaviour {

    protected PersistentTouch pTouch;

    public Vector2[] localDragPoints; // points to the center of mass of each local drag point of the object

    protected float lastReleased = float.NegativeInfinity;

    protected const float DRAG_ACCEL = 50f;
    protected const float DRAG_MAX_SPEED = 10f;
    protected const float DRAG_FRICTION = 10f;

    private const float RENDER_LINE_THICKNESS = 0.1f;

    public bool isBeingDragged {
        get {
            return pTouch != null;
        }
    }

    public float timeSinceReleased {
        get {
            return Time.time - lastReleased;
        }
    }

    public virtual void Start() {
    }

    public virtual void BeginDragging(PersistentTouch pTouch) {
        this.pTouch = pTouch;
    }

    public virtual void Release() {
        if (pTouch != null) {
            pTouch = null;

            lastReleased = Time.time;
        }
    }

    public virtual void LateUpdate() {
        // Checked before updating, so a touch that ended since the last frame never moves the
        // body.
        if (pTouch != null && !pTouch.alive) {
            Release();
        }

        if (pTouch != null) {
            UpdateDragging();
            RenderDragging();
        }
    }

    private void UpdateDragging() {
        float dt = Time.deltaTime;

        Vector2 targetPos = pTouch.worldPosition;
        Vector2 ourPos = GetWorldDragPos();
        Vector2 diff = targetPos - ourPos;

        Rigidbody2D rigidbody = gameObject.transform.root.GetComponent<Rigidbody2D>();

        Vector2 curVelocity = rigidbody.velocity;
        Vector2 newVelocity = curVelocity + diff * DRAG_ACCEL * dt;
        // Past 10 units/s, speed is capped at the larger of 10 and the current speed. A body
        // already moving faster is not slowed here, only kept from gaining more; e.g. current 12
        // and new 13 rescales to 12.
        if (newVelocity.magnitude > DRAG_MAX_SPEED) {
            float speed = Mathf.Max(DRAG_MAX_SPEED, curVelocity.magnitude);
            newVelocity = newVelocity.normalized * speed;
        }
        // Friction scales velocity by (1 - 10·dt); at dt 0.02 that removes 20% each frame.
        newVelocity -= newVelocity * DRAG_FRICTION * dt;
        rigidbody.velocity = newVelocity;

        Vector2[] dragPoints = localDragPoints;

        if (dragPoints.Length > 0) {
            float globalAng = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

            float bestDiff = float.PositiveInfinity;
            float bestTargetLocalAng = 0;

            foreach (Vector2 dragPoint in dragPoints) {
                Vector2 normalized = dragPoint.normalized;
                Vector2 worldDir = gameObject.transform.TransformDirection(normalized);
                float worldAng = Mathf.Atan2(worldDir.y, worldDir.x) * Mathf.Rad2Deg;
                float diffAng = Util.FixEulerAng(worldAng - globalAng);
                // Keeps the drag point whose world direction is angularly nearest the pull, so the
                // body turns the least to aim it at the touch.
                if (Mathf.Abs(diffAng) < Mathf.Abs(bestDiff)) {
                    bestDiff = diffAng;
                    bestTargetLocalAng = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg;
                }
            }

            const float MAX_TORQUE_SPEED = 5f;

            // Torque gain grows with speed and reaches the full dt at 2 units/s or faster; at 1
            // unit/s it is half of dt.
            float tMul = dt * Mathf.Min(rigidbody.velocity.magnitude / DRAG_MAX_SPEED * MAX_TORQUE_SPEED, 1f);
            Util.TorqueTo(rigidbody, globalAng - bestTargetLocalAng, tMul * GetTorquePMod(), tMul * GetTorqueDMod());
        }
    }

    private void RenderDragging() {
        Vector2 from = GetWorldDragPos();
        Vector2 to = pTouch.worldPosition;

        MultiLineRenderer.DrawLine(from, to, 0.05f, GetDragLineColor());
    }

    public Vector2 GetWorldDragPos() {
        Vector2 cumul = Vector3.zero;
        float count = 0;
        foreach (Vector2 point in localDragPoints) {
            cumul += point;
            count++;
        }

        Vector2 com;
        // With no drag points the object's own origin is used.
        if (count > 0)
            com = cumul / count; // get center of mass
        else
            com = Vector2.zero;
        
        return transform.TransformPoint(com); // get world center of mass
    }

    public virtual Color GetDragLineColor() {
        return Color.white;
    }

    protected virtual float GetTorquePMod() {
        return 1f;
    }

    protected virtual float GetTorqueDMod() {
        return 1f;
    }

}
