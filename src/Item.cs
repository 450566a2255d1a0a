/*
 * Items are inventory entries, either a cash amount or a ship part at a tier. Each can build a UI
 * icon and round-trip through a binary writer and reader. SerializeItem writes a type tag: 0 for
 * null, 1 for a part, 2 for cash, followed by that type's fields. DeserializeAmbiguous reads the
 * tag back to choose which fields to read and which class to build. So each SerializeAll must
 * write its fields in the same order its switch case reads them. A part is stored by code name
 * through PartBase's two lookup tables.
 */
using UnityEngine;

public abstract class Item {
    public readonly GameObject iconPrefab;

    public GameObject icon { get; protected set; }

    public Item(GameObject iconPrefab) {
        this.iconPrefab = iconPrefab;
    }

    public virtual GameObject CreateIcon(Transform parent) {
        // Passing false for worldPositionStays makes the icon take its layout from the parent. The
        // new object is also kept in icon.
        return icon = Object.Instantiate<GameObject>(iconPrefab, parent, false);
    }

    protected virtual void SerializeAll(WriterWrapper writer) {
        // Fallback for a subclass without its own override. It writes the null tag, so the item
        // reads back as null.
        writer.Write(0); // nothng type
        Debug.LogWarning("this shouldn't have run");
    }

    private static void SerializeNull(WriterWrapper writer) {
        writer.Write(0);
    }

    public static void SerializeItem(WriterWrapper writer, Item item) {
        if (item == null) {
            SerializeNull(writer);
            return;
        }

        item.SerializeAll(writer);
    }

    public static Item DeserializeAmbiguous(ReaderWrapper reader) {
        int id = reader.ReadInt32();

        switch (id) {
            case 0:
                return null;
            case 1:
                string codeName = reader.ReadString();
                // The code name must exist in PartBase.prefabsByCodeName. Otherwise the dictionary
                // indexer throws.
                GameObject prefab = PartBase.prefabsByCodeName[codeName];
                int tierLevel = reader.ReadInt32();

                return new ItemPart(prefab, tierLevel);
            case 2:
                int amt = reader.ReadInt32();

                return new ItemCash(amt);
            default:
                // An unknown tag yields null, like tag 0, after reading only the tag.
                Debug.LogWarning("Unrecognised type ID for case! Probably a binary file error!");
                return null;
        }
    }
}

public class ItemCash : Item {
    public readonly int cash;

    /// <summary>
    /// Cash items all share ResourceLoader.iconCash as their icon.
    /// </summary>
    public ItemCash(int cash) : base(ResourceLoader.iconCash) {
        this.cash = cash;
    }

    public override GameObject CreateIcon(Transform parent) {
        GameObject newGO = base.CreateIcon(parent);

        Transform content = newGO.transform.GetChild(0);
        // The icon's first child must hold a Text, which shows the amount. Example: 250 gives
        // "$250".
        content.GetComponent<UnityEngine.UI.Text>().text = "$" + cash.ToString();

        return newGO;
    }

    protected override void SerializeAll(WriterWrapper writer) {
        writer.Write(2); // cash type
        writer.Write(cash);
    }

    public override string ToString() {
        return "Cash: " + cash;
    }
}

public class ItemPart : Item {
    public readonly GameObject partPrefab;
    public readonly int tierLevel;

    /// <summary>
    /// partPrefab must carry a PartBase, which supplies the icon prefab.
    /// </summary>
    public ItemPart(GameObject partPrefab, int tierLevel) : base(partPrefab.GetComponent<PartBase>().GetIconPrefab()) {
        this.partPrefab = partPrefab;
        this.tierLevel = tierLevel;
    }

    public override GameObject CreateIcon(Transform parent) {
        GameObject newGO = base.CreateIcon(parent);

        UnityEngine.UI.Image[] graphics = newGO.GetComponentsInChildren<UnityEngine.UI.Image>();
        // Every Image in the icon, including nested ones, is tinted by multiplying its color with
        // the tier color. tierLevel must index Tier.tiers.
        foreach (var graphic in graphics) graphic.color *= Tier.tiers[tierLevel].color;

        return newGO;
    }

    protected override void SerializeAll(WriterWrapper writer) {
        writer.Write(1); // part type
        writer.Write(PartBase.codeNamesByPrefab[partPrefab]);
        writer.Write(tierLevel);
    }

    public override string ToString() {
        return "Part: " + partPrefab.name;
    }

    public static ItemPart NewBlock(int tier) {
        return new ItemPart(ResourceLoader.prefabPartBlock, tier);
    }

    public static ItemPart NewTurret(int tier) {
        return new ItemPart(ResourceLoader.prefabPartTurret, tier);
    }

    public static ItemPart NewThruster(int tier) {
        return new ItemPart(ResourceLoader.prefabPartThruster, tier);
    }

    public static ItemPart NewBattery(int tier) {
        return new ItemPart(ResourceLoader.prefabPartBattery, tier);
    }

    public static ItemPart NewShield(int tier) {
        return new ItemPart(ResourceLoader.prefabPartShield, tier);
    }

    public static ItemPart NewRailgun(int tier) {
        return new ItemPart(ResourceLoader.prefabPartRailgun, tier);
    }

    public static ItemPart NewShotgun(int tier) {
        return new ItemPart(ResourceLoader.prefabPartShotgun, tier);
    }
}
