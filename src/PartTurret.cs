using System;
using UnityEngine;

public class PartTurret : PartBase
{
	public GameObject gunObject;

	private static bool[] jointsX = new bool[]
	{
		false,
		false,
		false,
		true
	};

	public override bool[] GetJoints()
	{
		return PartTurret.jointsX;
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
		return "Turret";
	}

	public override string GetDescription()
	{
		return "used for shooting down enemy ships";
	}

	public override GameObject GetPrefab()
	{
		return ResourceLoader.prefabPartTurret;
	}

	public override bool GetIsFullBlock()
	{
		return false;
	}

	public override GameObject GetIconPrefab()
	{
		return ResourceLoader.iconTurret;
	}

	public override global::System.Collections.Generic.List<Measure> GetOtherMeasures(Tier tier)
	{
		global::System.Collections.Generic.List<Measure> otherMeasures = base.GetOtherMeasures(tier);
		Fireable component = base.GetComponent<Fireable>();
		otherMeasures.Add(new Measure(Measure.Type.Damage, component.GetTierDamage(tier) * component.shots, Fireable.GetHighestPossibleDamage()));
		otherMeasures.Add(new Measure(Measure.Type.Speed, Mathf.RoundToInt((float)48 / (float)component.cooldownTicks * 100f), Fireable.GetHighestPossibleRate()));
		otherMeasures.Add(new Measure(Measure.Type.Spread, Mathf.RoundToInt(component.spread), Fireable.GetGreatestPossibleSpread()));
		return otherMeasures;
	}

	protected override void CustomFixedUpdate()
	{
		Fireable component = base.GetComponent<Fireable>();
		Ship shipCode = this.GetShipCode();
		if (shipCode != null && shipCode.GetFire())
		{
			this.Fire();
		}
		float timeSinceLastFired = component.GetTimeSinceLastFired();
		Vector3 localPosition = this.gunObject.transform.localPosition;
		localPosition.y = Mathf.Lerp(-0.125f, 0f, Mathf.Clamp01(timeSinceLastFired / component.cooldown));
		this.gunObject.transform.localPosition = localPosition;
	}

	public virtual void Fire()
	{
		Fireable component = base.GetComponent<Fireable>();
		component.Fire();
	}

	public override void SerializeSpecificData(WriterWrapper writer)
	{
		Fireable component = base.GetComponent<Fireable>();
		int value = FiringUtil.tick - component.lastFiredTick;
		float value2 = Time.time - component.lastFired;
		writer.Write(value);
		writer.Write(value2);
	}

	public override void DeserializeSpecificData(ReaderWrapper reader)
	{
		Fireable component = base.GetComponent<Fireable>();
		int num = Util.ClampInt(reader.ReadInt32(), -component.cooldownTicks, component.cooldownTicks);
		float num2 = Mathf.Clamp(reader.ReadSingle(), -component.cooldown, component.cooldown);
		component.lastFiredTick = FiringUtil.tick - num;
		component.lastFired = Time.time - num2;
	}
}
