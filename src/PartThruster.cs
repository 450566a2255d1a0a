using UnityEngine;

public class PartThruster : PartBase
{
	public const float BASE_THRUST = 35f;

	public GameObject thrusterObject;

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

	public override global::System.Collections.Generic.List<Measure> GetOtherMeasures(Tier tier)
	{
		global::System.Collections.Generic.List<Measure> otherMeasures = base.GetOtherMeasures(tier);
		otherMeasures.Add(new Measure(Measure.Type.Speed, Mathf.RoundToInt(100f * tier.multiplier), Mathf.RoundToInt(100f * Tier.Max.multiplier)));
		return otherMeasures;
	}

	protected override void CustomFixedUpdate()
	{
		Ship shipCode = this.GetShipCode();
		int num = 0;
		if (shipCode != null)
		{
			Rigidbody2D rigidBody = this.GetRigidBody();
			Vector2 movement = shipCode.GetMovement();
			int num2 = Util.Sign(movement.x);
			int num3 = Util.Sign(movement.y);
			int num4 = Util.Sign(this.partPos.x);
			int num5 = Util.Sign(this.partPos.y);
			if (this.rot % 2 == 0)
			{
				int num6 = (this.rot == 0) ? -1 : 1;
				num = num3;
				num += num4 * -num2;
				num = Util.Sign(num);
				num *= num6;
			}
			else
			{
				int num7 = (this.rot == 1) ? -1 : 1;
				num = num5 * -num2;
				num *= num7;
			}
			float magnitude = movement.magnitude;
			if (num > 0)
			{
				float d = Mathf.Pow(this.GetTier().multiplier, 0.5f);
				PartBase.HandleThrusterPhysics(rigidBody, this.transform.position, this.transform.TransformDirection(new Vector2(0f, -35f * d * magnitude)));
			}
		}
		PartBase.HandleThruster(this.thrusterObject, num > 0);
	}
}
