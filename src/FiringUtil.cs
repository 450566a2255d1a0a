/*
 * Fires instant-hit bullets and draws their tracers. FireBullet casts a 25-unit ray with the
 * turret's triggers turned off and picks the nearest hit that counts. It then applies damage,
 * camera shake and impulse, emits debris, and stores a tracer that bounces off the surface; with
 * no hit it stores a full-length tracer. DrawBullets draws each live tracer in the shared static
 * bullets set as a polyline and removes expired ones. sDebrisObject must be assigned before any
 * bullet hits.
 */
using System.Collections.Generic;
using UnityEngine;

public class FiringUtil {
	public const int TICKS_PER_SECOND = 48;

	private const float BULLET_DEPTH = -10;

    private const float BULLET_MAX_DIST = 25f;
    private const float BULLET_BOUNCE_DIST = 1f;
    private const float BULLET_IMPULSE = 0.3f;

    public static HashSet<Bullet> bullets = new HashSet<Bullet>();

    public static int tick {
        get {
            // Current time in 48ths of a second, rounded; e.g. Time.time 2.51 gives tick 120.
            return Mathf.RoundToInt(Time.time * TICKS_PER_SECOND);
        }
    }

	public static GameObject sDebrisObject;

    public static bool FireBullet(Vector2 origin, Vector2 dir, int damage, GameObject turret, Color color, float visualIntensity) {

        // Do not allow bullets to hit their own parent.
        Dictionary<Collider2D, bool> triggerMap = Util.DisableAllTriggers(turret);

        RaycastHit2D[] allHits = Physics2D.RaycastAll(origin, dir.normalized, BULLET_MAX_DIST);

        Util.ReEnableAllTriggers(triggerMap);

        RaycastHit2D hit=new RaycastHit2D();

		foreach (RaycastHit2D hitCheck in allHits) {
            Forcefield forcefield = hitCheck.collider.GetComponent<Forcefield>();
            bool isForcefield = forcefield != null;
            // Solid colliders count; triggers count only when they are forcefields.
            if (!hitCheck.collider.isTrigger || isForcefield) {
                if (hitCheck.collider.gameObject == turret) { // collided on self. ignore
                    continue;
                }
                if (hitCheck.collider.GetComponent<Buff>()) { // collided on buff. ignore
                    continue;
                }
                if (isForcefield) { // collided on a forcefield
                    if (hitCheck.collider.transform.root == turret.transform.root) { // collided on my forcefield. ignore
                        continue;
                    }
                    bool mineIsLocal = Ship.local != null && turret.transform.root.gameObject == Ship.local.gameObject;
                    bool hitIsLocal = Ship.local != null && hitCheck.collider.transform.root.gameObject == Ship.local.gameObject;
                    // Forcefield sides are "local ship" versus "everything else". Shots between
                    // two non-local ships therefore pass through each other's forcefields.
                    bool sameSide = mineIsLocal == hitIsLocal;
                    if (sameSide) { // friendly fire not allowed
                        continue;
                    }
                    if (hitCheck.collider.transform.root.GetComponent<Ship>() == null) { // colliding with a non-ship forcefield (probably a case or a collectible)
                        continue;
                    }
                }
                // A default RaycastHit2D converts to false, so the first qualifying hit is taken
                // and then replaced by any nearer one.
                if (hitCheck.distance < hit.distance || !hit) {
                    hit = hitCheck;
                }
            }
        }
        if (hit) {
            if (Ship.local != null && hit.collider.transform.root.gameObject == Ship.local.gameObject) {
                // Damage to the local ship is scaled by Main.difficulty and rounded; e.g. 10 at
                // difficulty 1.5 becomes 15.
                damage = Mathf.RoundToInt(damage * Main.difficulty);
            }
			GameObject targetObj = hit.collider.gameObject;
			PartBase targetBase = targetObj.GetComponent<PartBase>();
			// Climbs parents until a PartBase is found or the root is reached, so hits on child
			// colliders damage the owning part.
			while (targetBase == null && targetObj != null) {
				if (targetObj.transform.parent != null) {
					targetObj = targetObj.transform.parent.gameObject;
					targetBase = targetObj.GetComponent<PartBase>();
				} else
					break;
			}
			bool mineIsLocal = Ship.local != null && turret.transform.root.gameObject == Ship.local.gameObject;
            bool hitIsLocal = Ship.local != null && hit.collider.transform.root.gameObject == Ship.local.gameObject;
            if (targetObj != null && targetBase != null) {
                Ship ship = hit.collider.transform.root.GetComponent<Ship>();
                if(ship != null) {
                    // Every hit on a ship part stamps lastHit, including same-side hits that deal
                    // no damage.
                    ship.lastHit = Time.time;
                }
				bool sameSide = mineIsLocal == hitIsLocal;
				if (!sameSide) {
					Ship attacker = null;
					if (turret != null && turret.GetComponent<PartBase>() != null) {
						attacker = turret.GetComponent<PartBase>().GetShipCode();
					}
					bool damaged = targetBase.Damage(damage, hit, dir, attacker);
					if (Ship.local != null && hit.collider.transform.root.gameObject == Ship.local.gameObject) {
						// Shake is stronger when Damage returns true (0.3) than when it returns
						// false (0.2).
						float kickStrength = damaged ? BULLET_IMPULSE : 0.2f;

						Camera.main.GetComponent<ChaseCam>().Shake(dir.normalized * kickStrength, true);
					}
				}
            }
			else {
				GameObject hitObj = hit.collider.gameObject;
				// asteroid or lootbox
				if (hitObj.GetComponent<Asteroid>() != null) {
					Asteroid ast = hitObj.GetComponent<Asteroid>();
					ast.Damage(damage, dir);
				}
                if (hitObj.GetComponent<Case>() != null) {
                    Case cCase = hitObj.GetComponent<Case>();
                    cCase.OnHit();
                }
			}
            // Only non-local roots are pushed. The impulse acts at the hit point, so it can also
            // spin them.
            if (!hitIsLocal) {
                Rigidbody2D shipBody = hit.collider.transform.root.GetComponent<Rigidbody2D>();
                if (shipBody != null) {
                    shipBody.AddForceAtPosition(dir.normalized * BULLET_IMPULSE, hit.point, ForceMode2D.Impulse);
                }
            }
            // A hit at essentially zero distance, as when the ray starts inside a collider, gets
            // no debris or tracer but still returns true.
            if (hit.distance >= 0.0001f) {
                Vector2 surfaceNormal = hit.normal;
                // Mirror reflection r = d − 2(d·n)n; e.g. d (1,0) against normal (−1,0) becomes
                // (−1,0).
                Vector2 newDir = dir - 2 * Vector2.Dot(dir, surfaceNormal) * surfaceNormal;


				sDebrisObject.transform.position = hit.point;
				float hitAngle = Mathf.Atan2(newDir.y, newDir.x) * Mathf.Rad2Deg + 180;
				sDebrisObject.transform.rotation = Quaternion.Euler(hitAngle, -90, -90);
				sDebrisObject.GetComponent<ParticleSystem>().Emit(30);

                var bullet = new Bullet(origin, hit.point, color, visualIntensity);
                // The tracer runs origin, then hit point, then 1 unit along the bounce.
                bullet.points.AddLast(hit.point + newDir * BULLET_BOUNCE_DIST);
                bullets.Add(bullet);
            }
            return true;
        }
        bullets.Add(new Bullet(origin, origin + dir.normalized * BULLET_MAX_DIST, color, visualIntensity));
        return false;
    }

    public static void DrawBullets() {
        LinkedList<Bullet> removeThese = new LinkedList<Bullet>();
        foreach (var bullet in bullets) {
            float remainLife = bullet.remainingLife;
            if (remainLife > 0) {

                Color color = bullet.color;

                float bulletThickness = bullet.GetThickness();

                LinkedList<Vector2> points = bullet.points;

                var node = points.First;
                int iters = 0;
                // Each consecutive pair of points becomes one segment. A tracer needs at least one
                // point, because First is dereferenced.
                while (node.Next != null) {
                    var next = node.Next;

                    bool shouldBlend = iters == 2;
                    
                    Vector2 p1 = node.Value;
                    Vector2 p2 = next.Value;

                    Color pointColorA = color;
                    Color pointColorB = shouldBlend ? Color.clear : color;

                    MultiLineRenderer.DrawLine(p1, p2, bulletThickness, pointColorA, pointColorB);

                    node = next;

                    iters++;
                }
            } else {
                removeThese.AddLast(bullet);
            }
        }
        foreach (var remove in removeThese) {
            bullets.Remove(remove);
        }
    }
}
