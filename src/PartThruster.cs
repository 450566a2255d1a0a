/*
 * Each physics tick, decides from the ship's movement input, the part's cell and its rotation
 * whether this thruster fires. When it fires, it applies a force along the part's local down axis
 * through PartBase.HandleThrusterPhysics. In every case it passes the on/off result with
 * thrusterObject to PartBase.HandleThruster.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartThruster : PartBase
{
	public const float BASE_THRUST = 35f;

	public GameObject thrusterObject;

	/// <summary>
	/// Only local joint 3 exists; Ship adds rot to this index to get the joint's world direction.
	/// </summary>
	private static bool[] jointsX = new bool[]
	{
		false,
		false,
		false,
		true
	};

	public override bool[] GetJoints()
	{
		return PartThruster.jointsX;
	}

	public override float GetMass()
	{
		return 0.25f;
	}

	public override bool GetRequiresBattery()
	{
		return false;
	}

	public override string GetDisplayName()
	{
		return "Thruster";
	}

	public override string GetDescription()
	{
		return "this propels your ship forward";
	}

	public override GameObject GetPrefab()
	{
		return ResourceLoader.prefabPartThruster;
	}

	public override bool GetIsFullBlock()
	{
		return false;
	}

	public override GameObject GetIconPrefab()
	{
		return ResourceLoader.iconThruster;
	}

	public override List<Measure> GetOtherMeasures(Tier tier)
	{
		List<Measure> otherMeasures = base.GetOtherMeasures(tier);
		otherMeasures.Add(new Measure(Measure.Type.Speed, Mathf.RoundToInt(100f * tier.multiplier), Mathf.RoundToInt(100f * Tier.Max.multiplier)));
		return otherMeasures;
	}

	protected override void CustomFixedUpdate()
	{
		Ship ship = this.GetShipCode();
		int thrustSign = 0;
		if (ship != null)
		{
			Rigidbody2D rigidBody = this.GetRigidBody();
			Vector2 movement = ship.GetMovement();
			int moveX = Util.Sign(movement.x);
			int moveY = Util.Sign(movement.y);
			int sideX = Util.Sign(this.partPos.x);
			int sideY = Util.Sign(this.partPos.y);
			// Even rotations react to vertical input and to horizontal input opposite the part's
			// side; e.g. rot 2 with moveY 1 gives 1 and fires, rot 0 gives −1 and stays off. Odd
			// rotations react only to horizontal input, by the part's vertical side.
			if (this.rot % 2 == 0)
			{
				int facing = (this.rot == 0) ? -1 : 1;
				thrustSign = moveY;
				thrustSign += sideX * -moveX;
				thrustSign = Util.Sign(thrustSign);
				thrustSign *= facing;
			}
			else
			{
				int facing = (this.rot == 1) ? -1 : 1;
				thrustSign = sideY * -moveX;
				thrustSign *= facing;
			}
			float magnitude = movement.magnitude;
			if (thrustSign > 0)
			{
				// Thrust scales with the square root of the tier multiplier and with input length:
				// multiplier 4 at full input gives 35 × 2 = 70.
				float tierFactor = Mathf.Pow(this.GetTier().multiplier, 0.5f);
				PartBase.HandleThrusterPhysics(rigidBody, this.transform.position, this.transform.TransformDirection(new Vector2(0f, -BASE_THRUST * tierFactor * magnitude)));
			}
		}
		PartBase.HandleThruster(this.thrusterObject, thrustSign > 0);
	}
}
