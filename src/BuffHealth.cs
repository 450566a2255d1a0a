/*
 * Health pickup: usable only on a damaged part, and refills that part to full health after the
 * base color buff is added.
 */
using UnityEngine;

public class BuffHealth : Buff
{

	public override GameObject GetPrefab()
	{
		return ResourceLoader.prefabHealthBuff;
	}

	public override bool CanApply (PartBase partCode)
	{
		if (partCode.health < partCode.maxHealth)
		{
			return true;
		} else
        {
			return false;
        }
    }

	public override void Apply (PartBase partCode)
	{
		base.Apply(partCode);

		partCode.health = partCode.maxHealth;
	}
}
