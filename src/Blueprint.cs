/*
 * Parses a text asset of enemy ship layouts into static arrays of Blueprints. Each Blueprint is a
 * list of part placements (prefab, grid x and y, rotation) plus an aggressive flag. Initialize
 * splits the text into lines. A line starting with "[P]" or "[A]" opens a section and sets the key
 * and the flag for the lines after it; every other line becomes one Blueprint. After parsing, it
 * fills the static arrays from fixed keys and derives two kinds of variant: an aggressive copy of
 * the level 1 passive set, and shotgun versions of levels 1, 2 and 3. Initialize reads
 * PartBase.prefabsByCodeName and ResourceLoader assets, so both must be ready before it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Blueprint {
    public static Blueprint[] bpNonHostile;
    public static Blueprint[] bpLevel1A;
    public static Blueprint[] bpLevel1P;
    public static Blueprint[] bpLevel2;
    public static Blueprint[] bpLevel3;

    public static Blueprint[] bpLevel1S;
    public static Blueprint[] bpLevel2S;
    public static Blueprint[] bpLevel3S;

    public static Blueprint[] bpShield;
    public static Blueprint[] bpRailgun;
    public static Blueprint[] bpSpecialty;

    /// <summary>
    /// Part placements in the order they were parsed. CloneToAggressive shares this array, and
    /// CloneToShotgun reuses the Datum objects it does not change.
    /// </summary>
    public readonly Datum[] data;
    public readonly bool aggressive;

    public Blueprint(Datum[] data, bool aggressive) {
        this.data = data;
        this.aggressive = aggressive;
    }

    /// <summary>
    /// Builds a copy in which every turret part becomes a shotgun part at the same x, y and
    /// rotation, while other Datum objects are reused. The copy is always aggressive. Returns null
    /// when no turret was found, so callers can drop blueprints that would come out identical.
    /// </summary>
    public Blueprint CloneToShotgun() {
        bool atLeastOneChange = false;
        Datum[] newData = new Datum[data.Length];
        for (int i = 0; i < data.Length; i++) {
            Datum datum = data[i];
            if (datum.prefab == ResourceLoader.prefabPartTurret) {
                newData[i] = datum.cloneNewPrefab(ResourceLoader.prefabPartShotgun);
                atLeastOneChange = true;
            } else {
                newData[i] = datum;
            }
        }

        if (atLeastOneChange) {
            return new Blueprint(newData, true);
        } else {
            return null;
        }
    }

    public Blueprint CloneToAggressive() {
        return new Blueprint(data, true);
    }

    /// <summary>
    /// Keeps only the non-null shotgun clones, filling a buffer sized for the case where every
    /// input changes. For example, 5 inputs of which 3 hold turrets give a 3-element array. When
    /// every input changed, the buffer is returned without trimming.
    /// </summary>
    public static Blueprint[] CloneToShotguns(Blueprint[] bps) {
        Blueprint[] buffer = new Blueprint[bps.Length];
        int n = 0;
        foreach (Blueprint bp in bps) {
            Blueprint shot = bp.CloneToShotgun();
            if (shot != null) {
                buffer[n] = shot;
                n++;
            }
        }

        if (n == bps.Length) {
            return buffer;
        } else {
            Blueprint[] trimmed = new Blueprint[n];
            Array.Copy(buffer, trimmed, n);
            return trimmed;
        }
    }

    /// <summary>
    /// Each result shares its source's data array and differs only in being aggressive.
    /// </summary>
    public static Blueprint[] CloneToAggressives(Blueprint[] bps) {
        Blueprint[] aggressives = new Blueprint[bps.Length];
        for (int i = 0; i < bps.Length; i++) {
            aggressives[i] = bps[i].CloneToAggressive();
        }

        return aggressives;
    }

    /// <summary>
    /// Blueprints are grouped by section key. The same key may appear only once, because
    /// Dictionary.Add throws on a duplicate.
    /// </summary>
    public static void Initialize() {
        string text = ResourceLoader.textAssetEnemyShips.text;
        string[] lines = text.Split(new char[] {
            '\n',
            '\r'
        }, StringSplitOptions.RemoveEmptyEntries);

        Dictionary<string, Blueprint[]> blueprintsByKey = new Dictionary<string, Blueprint[]>();

        string lastKey = string.Empty;
        bool lastAggressive = false;
        List<Blueprint> blueprintList = null;

        foreach (string line in lines) {
            if (line.StartsWith("[P]") || line.StartsWith("[A]")) {
                // A new header closes the previous section. The null check skips this step for the
                // first header, which has no section before it.
                if (blueprintList != null) blueprintsByKey.Add(lastKey, blueprintList.ToArray());

                if (line.StartsWith("[P]")) lastAggressive = false;
                else lastAggressive = true;

                // The key is the text after the three-character tag, so "[A]l2" gives "l2".
                lastKey = line.Substring(3);
                blueprintList = new List<Blueprint>();
            } else {
                // Text after "//" is treated as a comment, and only the first piece is parsed.
                string[] commentSplit = split(line, "//");
                string commentlessLine = commentSplit[0];

                // Blocks are separated by spaces, and empty pieces from doubled spaces are
                // dropped. Each block has the form code:x,y:rot; for example, "code:1,-2:90" gives
                // x=1, y=-2 and rotation 90. An unknown code throws KeyNotFoundException.
                string[] blocks = split(commentlessLine, ' ');
                Datum[] data = new Datum[blocks.Length];
                for (int i = 0; i < blocks.Length; i++) {
                    string block = blocks[i];

                    string[] entries = split(block, ':');
                    GameObject prefab = PartBase.prefabsByCodeName[entries[0]];
                    string[] xAndY = split(entries[1], ",");
                    int x = int.Parse(xAndY[0]);
                    int y = int.Parse(xAndY[1]);
                    int rotation = int.Parse(entries[2]);

                    data[i] = new Datum(prefab, x, y, rotation);
                }

                Blueprint blueprint = new Blueprint(data, lastAggressive);
                blueprintList.Add(blueprint);
            }
        }

        // The last section has no header after it, so it is closed here.
        if (blueprintList != null) blueprintsByKey.Add(lastKey, blueprintList.ToArray());

        // Each of these keys must appear in the text, or the indexer throws.
        bpNonHostile = blueprintsByKey["nh"];
        bpLevel1P = blueprintsByKey["l1p"];
        bpLevel1A = CloneToAggressives(bpLevel1P);
        bpLevel2 = blueprintsByKey["l2"];
        bpLevel3 = blueprintsByKey["l3"];

        // Level 1 shotgun variants come from the aggressive set. Every shotgun clone is aggressive
        // anyway.
        bpLevel1S = CloneToShotguns(bpLevel1A);
        bpLevel2S = CloneToShotguns(bpLevel2);
        bpLevel3S = CloneToShotguns(bpLevel3);

        bpShield = blueprintsByKey["sh"];
        bpRailgun = blueprintsByKey["rg"];
        bpSpecialty = blueprintsByKey["sp"];
    }

    /// <summary>
    /// Both helpers drop empty pieces, so leading, trailing or doubled separators produce no empty
    /// entries.
    /// </summary>
    static string[] split(string text, string splitter) {
        return text.Split(new string[] {
            splitter
        }, StringSplitOptions.RemoveEmptyEntries);
    }

    static string[] split(string text, char splitter) {
        return text.Split(new char[] {
            splitter
        }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// One part placement: the prefab, its grid x and y, and its rotation.
    /// </summary>
    public class Datum {
        public readonly GameObject prefab;
        public readonly int x, y;
        public readonly int rot;

        public Datum(GameObject prefab, int x, int y, int rot) {
            this.prefab = prefab;
            this.x = x;
            this.y = y;
            this.rot = rot;
        }

        /// <summary>
        /// Keeps the position and rotation and swaps only the prefab.
        /// </summary>
        public Datum cloneNewPrefab(GameObject prefab) {
            return new Datum(prefab, x, y, rot);
        }
    }
}
