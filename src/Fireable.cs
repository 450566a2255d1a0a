/*
 * Describes a weapon part and fires it on a shared tick clock. Fire checks the cooldown in ticks,
 * spawns one bullet per shot with random angular spread, emits particles, applies recoil to the
 * root body, plays audio and records the firing time. For a player ship it also shakes the camera
 * and releases dragged parts; for any other ship it sets the AI's hasFired flag so the AI tightens
 * its aim. Static Initialize scans every part prefab to record the largest damage per volley, fire
 * rate and spread, which the GetHighestPossible methods round and scale.
 */
using UnityEngine;

public class Fireable: MonoBehaviour {
    const int PARTICLES_PER_BURST = 20;

    public int shots = 1;
    public float spread = 0;
    public Vector2 offset = Vector2.zero;
    public int baseDamage = 20;
    public float blowbackImpulse = 1;
    public int cooldownTicks = 24;
    public float visualIntensity = 1;
    public float screenShakeIntensity = 0.05f;
    public GameObject particlesObject;

    /// <summary>
    /// Large negative defaults let the first Fire call pass the cooldown check.
    /// </summary>
    public float lastFired = -10000;
    public int lastFiredTick = -10000;

    /// <summary>
    /// Converts the tick cooldown into seconds using the shared tick rate.
    /// </summary>
    public float cooldown => cooldownTicks/(float)FiringUtil.TICKS_PER_SECOND;

    public float GetTimeSinceLastFired() {
        return Time.time - lastFired;
    }

    static float highestRate = 0;
    static float highestDamage = 0;
    static float greatestSpread = 0;
    /// <summary>
    /// Reads PartBase.codeNamesByPrefab, so it needs that table filled first. The statics are never
    /// reset, so later calls can only raise the recorded maxima.
    /// </summary>
    public static void Initialize() {
        foreach (var pair in PartBase.codeNamesByPrefab) {
            GameObject prefab = pair.Key;
            PartBase part = prefab.GetComponent<PartBase>();
            Fireable fireable = part.GetComponent<Fireable>();
            if (fireable != null) {
                // Damage of one volley, e.g. 20 base damage times 3 shots is 60.
                float damage = fireable.baseDamage*fireable.shots;
                if (damage > highestDamage) {
                    highestDamage = damage;
                }
                // Shots per second, i.e. the inverse of the cooldown.
                float rate = (float)FiringUtil.TICKS_PER_SECOND/fireable.cooldownTicks;
                if (rate > highestRate) {
                    highestRate = rate;
                }
                float spread = fireable.spread;
                if (spread > greatestSpread) {
                    greatestSpread = spread;
                }
            }
        }
    }

    public static int GetGreatestPossibleSpread() {
        return Mathf.RoundToInt(greatestSpread);
    }

    public static int GetHighestPossibleDamage() {
        return Mathf.RoundToInt(highestDamage * Tier.Max.multiplier);
    }

    public static int GetHighestPossibleRate() {
        // Scaling by 100 before rounding keeps two decimal places of the rate.
        return Mathf.RoundToInt(highestRate*100);
    }

    public int GetTierDamage(Tier tier) {
        return Mathf.RoundToInt(baseDamage * tier.multiplier);
    }
    public int GetDamage() {
        var partBase = GetComponent<PartBase>();
        return GetTierDamage(partBase.GetTier());
    }

    public bool Fire() {
        // Fires once at least cooldownTicks ticks have passed, e.g. last fired on tick 100 with a
        // cooldown of 24 allows firing from tick 124.
        if (lastFiredTick + cooldownTicks <= FiringUtil.tick) {
            var partBase = GetComponent<PartBase>();
            var root = transform.root.gameObject;
            var rootShip = root.GetComponent<Ship>();

            bool fired = false;

            for (int i = 0; i < shots; ++i) {
                var unitDir = (Vector2)transform.TransformDirection(Vector2.up);
                float ang = Mathf.Atan2(unitDir.y, unitDir.x);
                float spreadRad = spread * Mathf.Deg2Rad;
                // Each shot gets its own uniform deviation of up to spread degrees either side of
                // the barrel direction.
                float randOffset = Random.Range(-spreadRad, spreadRad);

                float bulletAngle = ang + randOffset;
                var bulletDir = new Vector2(Mathf.Cos(bulletAngle), Mathf.Sin(bulletAngle));
                // The muzzle offset is in local space. fired becomes true if any bullet reports
                // success, and that result picks the audio clip.
                bool firedSingle = FiringUtil.FireBullet(transform.TransformPoint(offset), bulletDir, GetDamage(), gameObject,
                    partBase.ColorTier(), visualIntensity);
                fired = fired || firedSingle;
            }

            if (particlesObject != null) {
                var particles = particlesObject.GetComponent<ParticleSystem>();
                particles.Emit(PARTICLES_PER_BURST);
            }
            
            var rb = transform.root.GetComponent<Rigidbody2D>();

            // Recoil points opposite the barrel and acts at the part's position, so an off-centre
            // weapon also turns the ship.
            var dir = (Vector2)transform.TransformDirection(Vector2.down);
            rb.AddForceAtPosition(dir*blowbackImpulse, transform.position, ForceMode2D.Impulse);

            if (rootShip.isPlayer) {
                Main.instance.GetComponent<ChaseCam>().Shake(dir*screenShakeIntensity);
            }

            Audio.Play(partBase.GetFireAudioClip(fired), true);

            if (rootShip.isPlayer) {
                Main.instance.GetComponent<DraggingController>().ReleaseAllParts();
            }

            lastFired = Time.time;
            lastFiredTick = FiringUtil.tick;

            if (!rootShip.isPlayer) {
                // For a root that is not the player, this reads an AI component on it.
                AI ai = root.GetComponent<AI>();
                ai.hasFired = true;
            }

            return true;
        }

        return false;
    }
}
