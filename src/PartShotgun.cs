/*
 * Turret variant with mass 0.25, no battery requirement and a single joint at its down side, index
 * 3, plus its own name, description, prefab and icon.
 */
using UnityEngine;

public class PartShotgun : PartTurret {

	public override bool[] GetJoints() {
		return jointsX;
	}
	public override float GetMass() {
		return .25f;
	}
	public override bool GetRequiresBattery() {
		return false;
	}
	public override string GetDisplayName() {return "Shotgun";}
	public override string GetDescription() {return "capable of delivering a high-impact blast";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartShotgun;}
	public override bool GetIsFullBlock() {return false;}
	public override GameObject GetIconPrefab() {return ResourceLoader.iconShotgun;}

	private static bool[] jointsX = new bool[] {false, false, false, true};
}
