/*
 * Battery-powered turret jointed only at its down side. Each shot costs 0.02 from the ship's
 * pooled battery charge. Without enough charge it still fires, but on a slower 24-tick cooldown,
 * and it stresses the battery.
 */
using UnityEngine;

public class PartRailgun : PartTurret {

	public override bool[] GetJoints() {
		return jointsX;
	}
	public override float GetMass() {
		return .25f;
	}
	public override bool GetRequiresBattery() {
		return true;
	}
	public override string GetDisplayName() {return "Railgun";}
	public override string GetDescription() {return "high-speed turret";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartRailgun;}
	public override bool GetIsFullBlock() {return false;}
	public override int GetFireAudioClip(bool hit) {
		if (hit) return Audio.clipShotHitMuffled; else return Audio.clipShotMissMuffled;
	}
	public override Channel GetFireChannel() {
		return GetShipCode().channelFireMuffled;
	}
	public override GameObject GetIconPrefab() {return ResourceLoader.iconRailgun;}

	private int defaultCooldownTicks;
	private const int unpoweredCooldownTicks = 24;

	private const float CHARGE_PER_SHOT = .02f;

	private static bool[] jointsX = new bool[] {false, false, false, true};

	protected override void CustomStart() {
		// Keeps the prefab's cooldown, because Fire overwrites cooldownTicks.
		defaultCooldownTicks = GetComponent<Fireable>().cooldownTicks;
	}

	public override void Fire() {
		Ship ship = GetShipCode();
		Vector2 batteryChargeData = ship.GetBatteryChargeData();
		float chargeSum = batteryChargeData.x;
		Fireable fireable = GetComponent<Fireable>();
		// The 0.001 slack counts 0.0195 as enough charge. After a shot is paid for, charge floors
		// at 0.001 rather than zero.
		if (chargeSum + .001f >= CHARGE_PER_SHOT) {
			fireable.cooldownTicks = defaultCooldownTicks;
			if(fireable.Fire()) {
				chargeSum = Mathf.Max(.001f, chargeSum - CHARGE_PER_SHOT);
				ship.SetBatteryCharge(chargeSum);
			}
		}
		else {
			fireable.cooldownTicks = unpoweredCooldownTicks;
			fireable.Fire();
			ship.StressBattery();
		}
	}
}
