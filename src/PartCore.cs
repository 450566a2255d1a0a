/*
 * Central block that heals itself and drives the ship's four built-in thrusters from the movement
 * input. It fires when the ship asks and no joint of a neighbour faces it from the front. The
 * signs of the movement input pick which thrusters show effects, and force is added through
 * HandleThrusterPhysics.
 */
using UnityEngine;

public class PartCore : PartBlock {

	public override string GetDisplayName() {return "Core";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartCore;}

	public GameObject thrusterBL, thrusterBR, thrusterFL, thrusterFR;
	public const float thrust = 20f;
	private float lastHealed;
	private const float healRate = 1f/60;

	protected override void CustomUpdate() {
		if (health < maxHealth) {
			float dt = Time.time - lastHealed;
			// Heals one point every 60 / maxHealth seconds, e.g. 0.6 s at 100 health, so a full
			// heal always takes a minute whatever the tier.
			float step = 1f / (healRate * maxHealth);
			if (dt >= step) {
				health++;
				lastHealed = Time.time;
			}
		}
	}

	protected override void CustomFixedUpdate() {
		base.CustomFixedUpdate();
		UpdateThrusters();
		if (GetShipCode().GetFire()) Fire();
	}

	protected override void CustomLateUpdate() {
		base.CustomLateUpdate();
	}

	public bool GetPartBlocking(int side) {
		Ship ship = GetShipCode();
		Vector2i pos = partPos + jointPosiVectors[Util.Mod(side + rot, 4)];
		if (ship.parts.ContainsKey(pos)) {
			PartBase part = ship.parts[pos];
			// Looks up the neighbour one cell toward side, turned by the core's rot, and checks
			// that neighbour's joint facing back. For side UP, rot 0 and an unrotated neighbour,
			// this reads index 3, DOWN.
			return part.GetJoints()[Util.Mod(side + 2 - part.rot + rot, 4)];
		} else
			return false;
	}



	private void Fire() {
		if (!GetPartBlocking(UP)) {
			Fireable fireable = GetComponent<Fireable>();
			fireable.Fire();
		}
	}

	private void UpdateThrusters() {
		Rigidbody2D rb = GetRigidBody();
		Ship ship = GetShipCode();
		Vector2 movement = ship.GetMovement();
		int moveX = Util.Sign(movement.x);
		int moveY = Util.Sign(movement.y);
		// Y drives the rear pair forward or the front pair back, and X splits them for turning:
		// input (1, 0) fires only rear-left and front-right.
		bool triggerBL = (moveY + moveX) > 0;
		bool triggerBR = (moveY - moveX) > 0;
		bool triggerFL = -(moveY + moveX) > 0;
		bool triggerFR = -(moveY - moveX) > 0;
		HandleThruster(thrusterBL, triggerBL);
		HandleThruster(thrusterBR, triggerBR);
		HandleThruster(thrusterFL, triggerFL);
		HandleThruster(thrusterFR, triggerFR);
		float mag = movement.magnitude;
		if (triggerBL) HandleThrusterPhysics(rb, transform.TransformPoint(new Vector3(-.08f, 0)), transform.TransformDirection(new Vector3(0, thrust * mag)));
		if (triggerBR) HandleThrusterPhysics(rb, transform.TransformPoint(new Vector3(.08f, 0)), transform.TransformDirection(new Vector3(0, thrust * mag)));
		if (triggerFL) HandleThrusterPhysics(rb, transform.TransformPoint(new Vector3(-.08f, 0)), transform.TransformDirection(new Vector3(0, -thrust * mag)));
		if (triggerFR) HandleThrusterPhysics(rb, transform.TransformPoint(new Vector3(.08f, 0)), transform.TransformDirection(new Vector3(0, -thrust * mag)));
	}
}
