/*
 * Drives a non-player ship each physics step: it clears its control inputs, picks a target or
 * wander point, steers toward that point, and writes the movement and fire flags back onto the
 * Ship component. While aggressive, it locks onto the local player once the player is within view
 * distance. It then aims at a noisy point near the player, which is regenerated when it drifts too
 * far and pulled closer after each shot that Fireable reports through hasFired. Without a target,
 * once global XP passes 20, it sometimes picks a random wander point away from the player.
 * PullAttributes must run first and PushAttributes last, because the helpers in between only write
 * the movement and fire fields.
 */
using UnityEngine;

public class AI : MonoBehaviour {
    /// <summary>
    /// Radius of aim error: the aim point is regenerated when it drifts farther than this from the
    /// target, and new points are placed at most this far from it.
    /// </summary>
    const float TARGET_POS_OFF_MAX = 1.5f;
    const float IMPROVE_AIM_INTERVAL = 0.4f; //s
    const float IMPROVE_AIM_FRACTION = 0.75f;

    public GameObject target { get; private set; }

    public bool aggressive;
    
    Vector2 targetPos;
    
    /// <summary>
    /// Starting at negative infinity lets the first ImproveAim call pass its interval check.
    /// </summary>
    float lastTimeAimImproved = float.NegativeInfinity;

    /// <summary>
    /// Set by Fireable.Fire on non-player ships and cleared in ApproximateTargetPos, which turns
    /// each shot into one aim improvement.
    /// </summary>
    public bool hasFired = false;

    /// <summary>
    /// Reads the target's transform, so it is only valid while target is non-null.
    /// </summary>
    Vector2 accurateTargetPos => target.transform.position;

    float viewDistance;

    Ship shipCode;
    Rigidbody2D rb;
    Vector2 myPos;

    Vector2 movement;
    bool fire;

    void Start() {
        shipCode = GetComponent<Ship>();
        rb = GetComponent<Rigidbody2D>();

        viewDistance = 6f;

        // Until a wander point is chosen, wander mode steers toward the spawn position.
        targetPos = transform.position;
    }

    void Update() {
        
    }

    void FixedUpdate() {
        // Pull Attributes
        PullAttributes();

        if (aggressive) {
            FindTarget();
        } else {
            // A passive ship drops any target every step, so it never keeps one across steps.
            target = null;
        }
        
        if (target != null) {
            // Already targeting

            ApproximateTargetPos();
            MoveObserve(targetPos);
            if (ShouldFireAt(targetPos)) {
                Fire();
            }
        } else {
            if (RandomSpawner.xp > 20) {
                // Chance per step scales with the step length, giving about 0.1 new wander points
                // per second of simulated time; with a 0.02 s step that is 0.002 per step.
                if (Random.value < Time.fixedDeltaTime * 0.1f) {
                    FindWanderPos();
                }            
                MoveObserve(targetPos);
            }
        }

        // Push Attributes
        PushAttributes();
    }

    void PullAttributes() {
        movement = Vector2.zero;
        fire = false;
        // Position comes from the core part rather than the root transform, so distances and
        // angles are measured from the core.
        myPos = shipCode.core.transform.position;
    }

    void PushAttributes() {
        shipCode.movement = movement;
        shipCode.fire = fire;
    }

    void FindTarget() {
        if (target != null) {
            // Return If Already Targeting
            return;
        }
        
        // Look for Local Player
        if (Ship.local != null) {
            Vector2 playerPos = Ship.local.transform.position;
            float playerDist = Vector2.Distance(playerPos, transform.position);
            if (playerDist < viewDistance) {
                TryLockOnTarget(Ship.local.gameObject);
            }
        }
    }

    public void TryLockOnTarget(GameObject target) {
        // FindTarget only calls this when target is null; outside callers can use it to turn a
        // passive ship aggressive and retarget it.
        if (this.target == null || !aggressive) {
            this.target = target;

            aggressive = true;

            GenerateNewTargetPos();
        }
    }

    void ApproximateTargetPos() {
        // Regenerate Target Point If Current Goal Sufficiently Off
        float approxError = Vector2.Distance(targetPos, accurateTargetPos);
        if (approxError > TARGET_POS_OFF_MAX) {
            GenerateNewTargetPos();
        }

        // Improve Target Aim On Every Fire Attempt
        if (hasFired) {
            hasFired = false;
            ImproveAim();
        }
    }

    void FindWanderPos() {
        // if randomly inside 8 dist of player, retry
        for (int i = 0; i < 20; ++i) {
            // A unit direction times a distance of 10 to 30. After 20 failed tries, the last
            // candidate is kept even if it is near the player.
            targetPos = myPos + Random.insideUnitCircle.normalized*Random.Range(10f, 30f);
            if (Ship.local == null || Vector2.Distance(Ship.local.transform.position, targetPos) > 8) {
                break;
            }
        }
    }

    void GenerateNewTargetPos() {
        float ang = Random.Range(0, Mathf.PI*2);
        float dist = Random.Range(0, TARGET_POS_OFF_MAX);
        // Uniform angle and uniform radius, so points cluster toward the true position more than a
        // uniform disc would.
        targetPos = accurateTargetPos + dist*new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));
    }

    void ImproveAim() {
        float timeSinceLastImprove = Time.time - lastTimeAimImproved;

        // Rate-limited to once per 0.4 s. Each pass scales the error by 0.75, e.g. an aim point
        // 1.2 units off moves to 0.9 off.
        if (timeSinceLastImprove > IMPROVE_AIM_INTERVAL) {
            lastTimeAimImproved = Time.time;
            
            Vector2 diff = targetPos - accurateTargetPos;
            diff *= IMPROVE_AIM_FRACTION;
            targetPos = accurateTargetPos + diff;
        }
    }

    float GetAngTowards(Vector2 dest) {
        Vector2 towards = dest - myPos;
        // Atan2 measures from the +x axis, while the ship's heading is its local up, hence the 90
        // degree shift.
        return Mathf.Atan2(towards.y, towards.x)*Mathf.Rad2Deg - 90;
    }

    float GetMyAng() {
        return rb.rotation;
    }

    // Makes Output Range (-180, 180)
    float GetAngOffset(Vector2 dest) {
        float idealAng = GetAngTowards(dest);
        float ang = GetMyAng();

        return Util.FixEulerAng(idealAng - ang);
    }

    bool IsInSightsOf(Vector2 dest) {
        return Mathf.Abs(GetAngOffset(dest)) < 20;
    }

    bool IsInFiringRangeOf(Vector2 dest) {
        return Vector2.Distance(dest, myPos) < 15;
    }

    bool ShouldFireAt(Vector2 dest) {
        return IsInFiringRangeOf(dest) && IsInSightsOf(dest);
    }

    void Fire() {
        fire = true;
    }

    void MoveObserve(Vector2 dest) {
        Vector2 deltaDest = (dest - myPos);
        float distance = deltaDest.magnitude;

        float angOff = GetAngOffset(targetPos);
        
        float velTowardsDest = Vector2.Dot(rb.velocity, deltaDest.normalized);

        // Rough stopping heuristic: distance minus the square root of closing speed. E.g. distance
        // 10 with closing speed 16 gives 6, which is above 5, so it thrusts; closing speed 49
        // gives 3, below 4, so it reverses; values from 4 to 5 leave thrust at zero.
        float velTowardsDecel = distance - SqrtWithSign(velTowardsDest) * 1f;
        // The same prediction for heading, using angular velocity with a 1.3 weight; it turns only
        // when the predicted remaining offset exceeds 5 degrees.
        float angVelTowardsDecel = angOff - SqrtWithSign(rb.angularVelocity) * 1.3f;
        
        if (Mathf.Abs(angVelTowardsDecel) > 5) {
            movement.x = -Util.Sign(angVelTowardsDecel);
        }

        // Forward or reverse thrust is applied only when facing within 10 degrees of the aim
        // point.
        if (Mathf.Abs(angOff) < 10) {
            if (velTowardsDecel > 5) {
                movement.y = 1;
            } else if (velTowardsDecel < 4) {
                movement.y = -1;
            }
        }

        // Keeps combined turn and thrust input at length 1 or less.
        if (movement.magnitude > 1) {
            movement = movement.normalized;
        }
    }

    float SqrtWithSign(float x) {
        // Square root that keeps the sign, e.g. -9 gives -3.
        return Mathf.Sqrt(Mathf.Abs(x))*Mathf.Sign(x);
    }
}
