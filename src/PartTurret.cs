/*
 * A gun part that calls its Fireable whenever its ship's fire flag is set and animates the
 * barrel's recoil from the time since the last shot. It also reports tier stats for display and
 * saves and restores how long ago it fired. The Fireable component must be present, since every
 * method dereferences it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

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

	public override List<Measure> GetOtherMeasures(Tier tier)
	{
		List<Measure> otherMeasures = base.GetOtherMeasures(tier);
		Fireable fireable = base.GetComponent<Fireable>();
		otherMeasures.Add(new Measure(Measure.Type.Damage, fireable.GetTierDamage(tier) * fireable.shots, Fireable.GetHighestPossibleDamage()));
		// Rate is shots per second × 100, rounded: with 50 ticks per second and cooldownTicks 25,
		// this gives 200.
		otherMeasures.Add(new Measure(Measure.Type.Speed, Mathf.RoundToInt((float)FiringUtil.TICKS_PER_SECOND / fireable.cooldownTicks * 100f), Fireable.GetHighestPossibleRate()));
		otherMeasures.Add(new Measure(Measure.Type.Spread, Mathf.RoundToInt(fireable.spread), Fireable.GetGreatestPossibleSpread()));
		return otherMeasures;
	}

	protected override void CustomFixedUpdate()
	{
		Fireable fireable = base.GetComponent<Fireable>();
		Ship ship = this.GetShipCode();
		if (ship != null && ship.GetFire())
		{
			this.Fire();
		}
		float timeSinceLastFired = fireable.GetTimeSinceLastFired();
		Vector3 localPosition = this.gunObject.transform.localPosition;
		// The barrel sits 0.125 back right after a shot and slides home as one cooldown passes;
		// halfway through it is at −0.0625.
		localPosition.y = Mathf.Lerp(-0.125f, 0f, Mathf.Clamp01(timeSinceLastFired / fireable.cooldown));
		this.gunObject.transform.localPosition = localPosition;
	}

	public virtual void Fire()
	{
		Fireable fireable = base.GetComponent<Fireable>();
		fireable.Fire();
	}

	public override void SerializeSpecificData(WriterWrapper writer)
	{
		Fireable fireable = base.GetComponent<Fireable>();
		// Elapsed tick count and seconds are written rather than absolute values, so loading can
		// rebuild them against the current tick and Time.time.
		int ticksSinceFired = FiringUtil.tick - fireable.lastFiredTick;
		float timeSinceFired = Time.time - fireable.lastFired;
		writer.Write(ticksSinceFired);
		writer.Write(timeSinceFired);
	}

	public override void DeserializeSpecificData(ReaderWrapper reader)
	{
		Fireable fireable = base.GetComponent<Fireable>();
		// Read in the order written; clamping to one cooldown either way keeps the restored gun
		// within one cooldown of ready.
		int ticksSinceFired = Util.ClampInt(reader.ReadInt32(), -fireable.cooldownTicks, fireable.cooldownTicks);
		float timeSinceFired = Mathf.Clamp(reader.ReadSingle(), -fireable.cooldown, fireable.cooldown);
		fireable.lastFiredTick = FiringUtil.tick - ticksSinceFired;
		fireable.lastFired = Time.time - timeSinceFired;
	}
}
