/*
 * A part's upgrade level. The five tiers, levels 0 to 4, scale a part's health, damage, charge and
 * rewards by their multiplier; color tints the part in the world, colorUI marks the tier in menus,
 * and colorText is the text colour that reads on colorUI.
 */
using UnityEngine;

public class Tier {
    public static readonly Tier[] tiers = new Tier[] {
        new Tier(0, 1f, new Color(1f, 1f, 1f), new Color(0.85f, 0.85f, 0.85f), Color.black),
        new Tier(1, 1.5f, new Color(0.45f, 1f, 0.45f), new Color(0.3f, 0.8f, 0.3f), Color.black),
        new Tier(2, 2f, new Color(0.4f, 0.65f, 1f), new Color(0.25f, 0.45f, 0.9f), Color.white),
        new Tier(3, 3f, new Color(0.8f, 0.45f, 1f), new Color(0.6f, 0.3f, 0.85f), Color.white),
        new Tier(4, 4f, new Color(1f, 0.8f, 0.25f), new Color(0.95f, 0.7f, 0.1f), Color.black)
    };

    public static Tier Max {
        get { return tiers[tiers.Length - 1]; }
    }

    public readonly int level;
    public readonly float multiplier;
    public readonly Color color;
    public readonly Color colorUI;
    public readonly Color colorText;

    public Tier(int level, float multiplier, Color color, Color colorUI, Color colorText) {
        this.level = level;
        this.multiplier = multiplier;
        this.color = color;
        this.colorUI = colorUI;
        this.colorText = colorText;
    }
}
