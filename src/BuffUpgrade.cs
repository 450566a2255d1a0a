/*
 * Upgrade pickup: raises a part's tier by one and refuses parts already at the last tier.
 */
using UnityEngine;

public class BuffUpgrade : Buff
{
	public override GameObject GetPrefab()
	{
		return ResourceLoader.prefabUpgradeBuff;
	}

    public override bool CanApply(PartBase partCode)
    {
        Tier tier = partCode.GetTier();
        int tierLvl = tier.level;
        // Tiers are indexed from 0, so with e.g. 4 tiers the top level is 3 and a part at level 3
        // is refused.
        int maxLvl = Tier.tiers.Length - 1;
        if (tierLvl < maxLvl)
        {
            return true;
        } else
        {
            return false; // This tier is already at max tier.
        }
    }

    public override void Apply (PartBase partCode)
	{
		base.Apply(partCode);

		Tier tier = partCode.GetTier();
		int tierLvl = tier.level;
		int maxLvl = Tier.tiers.Length - 1;
		if (tierLvl < maxLvl)
		{
			tierLvl++;
			partCode.SetTier(tierLvl);
		}
	}
}
