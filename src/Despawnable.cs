/*
 * Deletes objects that drift too far from the main camera. Checks start two seconds after Start,
 * then run on each physics step for root objects only. On a player ship the component removes only
 * itself.
 */
using UnityEngine;

public class Despawnable : MonoBehaviour {

    private float maxDistanceSqr;
    private float lastCheck;

    public float maxDistance = 45f;

    private void Start() {
        // Squared once so the check needs no square root; the default 45 gives 2025.
        maxDistanceSqr = maxDistance * maxDistance;

        lastCheck = Time.time;
    }

    private void FixedUpdate() {
        const float INTERVAL = 2f;
        if (Time.time - lastCheck > INTERVAL) {
            Ship ship = GetComponent<Ship>();
            if (ship != null && ship.isPlayer) {
                Destroy(this);
                return;
            }
            if (transform.root != transform) {
                return;
            }
            float distSqr = (transform.position - Camera.main.transform.position).sqrMagnitude;
            if (distSqr > maxDistanceSqr) {
                Destroy(gameObject);
                return;
            }
        }
    }
}
