/*
 * Battery-powered block that projects a forcefield ring around the ship. The ring's collider is on
 * whenever the ship has any charge, and the ring flickers for 0.3 s after power runs out. Hits
 * that land on the field drain battery charge instead of health.
 */
using UnityEngine;

public class PartShield : PartBlock {

	public GameObject ringObject;
	public GameObject dottedRingObject;

	public override bool GetRequiresBattery() {
		return true;
	}
	public override string GetDisplayName() {return "ForceField";}
	public override string GetDescription() {return "generates a protective bubble around your ship";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartShield;}
	public override GameObject GetIconPrefab() {return ResourceLoader.iconShield;}

	protected override void CustomUpdate () {
		base.CustomUpdate ();
		// A part that is its own root is not on a ship, so its stored hits are only cleared.
		bool outOfShip = transform.root == transform;
		if (outOfShip) {
			Forcefield ff = ringObject.GetComponent<Forcefield>();
			ff.ClearHits();
		} else {
			UpdateForcefieldActivation();
		}
		// Resetting the world rotation keeps the dotted ring unrotated whatever the ship's
		// heading.
		dottedRingObject.transform.eulerAngles = Vector3.zero;
	}

	public const float chargeCostPerDamage = 1;
	private float offTime = -Mathf.Infinity;
	public void UpdateForcefieldActivation() { // if we have charge, show the ring: if we don't have charge, flicker to show damaged
		Ship ship = GetShipCode();
		float chargeSum = ship.GetBatteryChargeData().x;
		bool boxColliderOn = chargeSum > 0;
		Collider2D ringObjCol = ringObject.GetComponent<Collider2D>();
		if (boxColliderOn != ringObjCol.enabled) {
			ringObjCol.enabled = boxColliderOn;
			if (!boxColliderOn) {
				offTime = Time.time;
			}
		}
		bool ringShow;
		if (boxColliderOn) {
			ringShow = true;
		} else {
			float dt = Time.time - offTime;
			if (dt <= .3f) {
				// The flicker has a 0.15 s period and hides the ring in the second half: at dt 0.1
				// it is hidden, at dt 0.2 it shows.
				bool flickerOff = Util.Mod(dt, .15f) > .075f;
				if (flickerOff) {
					ringShow = false;
				} else {
					ringShow = true;
				}
			} else {
				ringShow = false;
			}
		}
		if (ringShow != ringObject.activeSelf) {
			ringObject.SetActive(ringShow);
			// Hiding the ring also discards its recorded hits.
			if (!ringShow) {
				Forcefield ff = ringObject.GetComponent<Forcefield>();
				ff.ClearHits();
			}
		}
	}

	public override bool OnDamaged(float dmg, RaycastHit2D hit, Vector2 dir) {
		// Field hits cost one charge per point of damage, floored at zero (30 charge and 10 damage
		// leave 20). Returning false stops Damage from lowering health.
		if (hit.collider.GetComponent<Forcefield>() != null) {
			Forcefield ff = ringObject.GetComponent<Forcefield>();
			ff.OnHit(hit.point, dir);
			Ship ship = GetShipCode();
			float charge = ship.GetBatteryChargeData().x;
			charge -= dmg * chargeCostPerDamage;
			charge = Mathf.Max(0, charge);
			ship.SetBatteryCharge(charge);
			return false;
		} else return true;
	}

	public override void OnBeginDrag() {
		base.OnBeginDrag();
		// The dotted ring shows only while the part is being dragged in the UI.
		dottedRingObject.SetActive(true);
	}
	
	public override void OnEndDrag() {
		base.OnEndDrag();
		dottedRingObject.SetActive(false);
	}

	public override void OnUnmount() {
		base.OnUnmount();
		ringObject.SetActive(false);
	}
}
