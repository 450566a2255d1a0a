/*
 * Stores charge for a ship's battery-powered parts and shows it as a fill bar. Charge is clamped
 * to 0..maxCharge (100 × tier multiplier). It refills at 20 per second once five seconds have
 * passed since the battery's last use or the ship's last hit. A change in charge only marks the
 * sprite dirty, and LateUpdate redraws it at most once per frame. Save data keeps the time since
 * last use rather than an absolute time.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartBattery : PartBlock {

	public override string GetDisplayName() {return "Battery";}
	public override string GetDescription() {return "powers forcefields and railguns";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartBattery;}
	public override GameObject GetIconPrefab() {return ResourceLoader.iconBattery;}

	public float maxCharge {
		get {return 100 * GetTier().multiplier;}
	}

	public GameObject fillSprite;

	private float _charge = 100;
	/// <summary>
	/// The setter clamps the value, and it flags a redraw only when the stored value actually
	/// changes, so writing the same value again does no work.
	/// </summary>
	public float charge {
		get {return _charge;}
		set {
			float newCharge = Mathf.Clamp(value, 0, maxCharge);
			if (_charge == newCharge) return;
			_charge = newCharge;
			shouldUpdateSprite = true;
		}
	}
	private const float rechargeSpeed = 20;
	private readonly Vector2 spriteRangeY = new Vector2(-.24f, -.047f);
	private readonly Vector2 spriteSizeRangeY = new Vector2(.003311156f, .3894919f);
	private bool shouldUpdateSprite;
	private const float cooldownTime = 5;
	/// <summary>
	/// Starts one cooldown in the past so recharging is not held back when the game begins.
	/// </summary>
	public float lastUsed = -cooldownTime;

	public int GetTierMaxCharge(Tier tier) {
		Tier oldTier = this.tier;
		this.tier = tier;
		int val = Mathf.RoundToInt(maxCharge);
		this.tier = oldTier;
		return val;
	}

	public Measure GetMaxChargeMeasure(Tier tier) {
		return new Measure(Measure.Type.Charge, GetTierMaxCharge(tier), GetTierMaxCharge(Tier.Max));
	}

	public override List<Measure> GetOtherMeasures(Tier tier) {
		List<Measure> measures = base.GetOtherMeasures(tier);
		measures.Add(new Measure(Measure.Type.Charge, GetTierMaxCharge(tier), GetTierMaxCharge(Tier.Max)));
		return measures;
	}

	protected override void CustomStart() {
		base.CustomStart();
		charge = maxCharge;
		UpdateSprite();
	}
	protected override void CustomUpdate() {
		base.CustomUpdate();
		float dt = Time.deltaTime;
		Ship ship = GetShipCode();
		// A hit on the ship counts as a use, so taking damage restarts the five-second wait before
		// recharging.
		if (ship != null) lastUsed = Mathf.Max(lastUsed, ship.lastHit);
		if (Time.time > lastUsed + cooldownTime)
		charge += rechargeSpeed * dt;
	}

	public override void SetTier(Tier tier) {
		float oldMaxCharge = maxCharge;
		base.SetTier(tier);
		// Rescales charge to keep the same fraction: 50 of 100 becomes 100 when the maximum rises
		// to 200.
		charge *= maxCharge / oldMaxCharge;
	}

	protected override void CustomLateUpdate() {
		base.CustomLateUpdate();
		if (shouldUpdateSprite) {
			UpdateSprite();
			shouldUpdateSprite = false;
		}
	}

	private void UpdateSprite() {
		if (fillSprite != null) {
			Vector3 pos = fillSprite.transform.localPosition;
			// Both the position and the scale are lerped by the charge fraction; at half charge
			// the bar's y sits midway, at -0.1435.
			pos.y = Mathf.Lerp(spriteRangeY.x, spriteRangeY.y, charge / maxCharge);
			fillSprite.transform.localPosition = pos;
			Vector3 size = fillSprite.transform.localScale;
			size.y = Mathf.Lerp(spriteSizeRangeY.x, spriteSizeRangeY.y, charge / maxCharge);
			fillSprite.transform.localScale = size;
		}
	}

	/// <summary>
	/// <para>writes:</para>
	/// <para>float charge</para>
	/// <para>float (time.time - lastUsed) [for determining cooldown after saving]</para>
	/// </summary>
	/// <param name="writer"></param>
	public override void SerializeSpecificData(WriterWrapper writer) {
		float charge = this.charge;
		writer.Write(charge);
		float timeSinceUsed = Time.time - lastUsed;
		writer.Write(timeSinceUsed);
	}

	/// <summary>
	/// <para>reads:</para>
	/// <para>float charge</para>
	/// <para>float timeSinceUsed</para>
	/// </summary>
	/// <param name="reader"></param>
	public override void DeserializeSpecificData(ReaderWrapper reader) {
		float charge = reader.ReadSingle();
		this.charge = charge;
		float timeSinceUsed = reader.ReadSingle();
		// Clamping makes a long-expired cooldown load as exactly five seconds ago, so recharging
		// resumes right away. A battery saved two seconds after use waits three more seconds after
		// loading.
		timeSinceUsed = Mathf.Clamp(timeSinceUsed, -cooldownTime, cooldownTime);
		lastUsed = Time.time - timeSinceUsed;
	}
}
