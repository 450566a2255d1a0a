/*
 * Keeps the area around the camera populated once the player has given input. Once per second it
 * checks for fewer than three enemy ships, two cases or five asteroids, and spawns one of each
 * missing kind at a position from GetSpawnPos around the camera. Enemy ships are built from a
 * blueprint drawn uniformly across all XP brackets whose range contains the current xp. Their tier
 * rises as xp passes per-tier offsets added to the chosen bracket's scaled minimum. Initialize
 * must run first to fill the bracket list and tierXPOffsets. GiveXP doubles gains while xp is
 * below the stored high score.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class RandomSpawner: MonoBehaviour {
    const int targetnumEnemyShips = 3;
    const float tierXPSlope = 1.3f;

    /// <summary>
    /// Initialize sets this to the current time, so the first spawn check happens about a second
    /// later.
    /// </summary>
    static float lastSpawningCheck;
    
    public static int xpHighScore = 0;
    public static int xp = 0;

    class BlueprintXPBracket {
        public readonly Blueprint[] bps;
        public readonly int min;
        public readonly int max;
        public BlueprintXPBracket(Blueprint[] bps, int min, int max) {
            this.bps = bps;
            this.min = min;
            this.max = max;
        }
    }

    static List<BlueprintXPBracket> blueprintXPBrackets = new List<BlueprintXPBracket>();
    static int[] tierXPOffsets;

    public void FixedUpdate() {
        if (Ship.local == null) {
            return;
        }
        if (!SaveLoad.hasUsedInput) {
            return;
        }

        if (Time.time - lastSpawningCheck > 1) {
            lastSpawningCheck = Time.time;
            
            GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");

            int numEnemyShips = 0;
            foreach (GameObject ship in ships) {
                // Counts every object tagged Ship except the local player's as an enemy.
                if (ship != null && ship != Ship.local.gameObject) {
                    ++numEnemyShips;
                }
            }

            float camSize = Camera.main.orthographicSize;
            float camAspect = Camera.main.aspect;
            
            float shortHalfLength = camSize;
            float longHalfLength = camSize * camAspect;

            // Half-diagonal of the orthographic view, e.g. size 5 and aspect 1.6 give sqrt(25 +
            // 64), about 9.43, so farDist+10 and farDist+20 lie past the visible corners.
            float farDist = Mathf.Sqrt(shortHalfLength*shortHalfLength + longHalfLength*longHalfLength);
            
            if (numEnemyShips < targetnumEnemyShips && GetSpawnPos(out Vector2 pos, Camera.main.transform.position, 5, 3f, farDist+10, farDist+20)) {
                SpawnEnemy(pos);
            }

            Case[] cases = Object.FindObjectsOfType<Case>();
            if (cases.Length < 2 && GetSpawnPos(out Vector2 posC, Camera.main.transform.position, 5, 2f, 40f, 70f)) {
                Instantiate(ResourceLoader.casePrefab, posC, Quaternion.identity);
            }

            Asteroid[] asteroids = Object.FindObjectsOfType<Asteroid>();
            if (asteroids.Length < 5 && GetSpawnPos(out Vector2 posA, Camera.main.transform.position, 5, 3f, farDist+10, farDist+20)) {
                float random = Random.value;
                AsteroidType asteroidType;
                // 10% massive, 20% large, 70% small.
                if (random < 0.1f) {
                    asteroidType = AsteroidType.Massive;
                } else if (random < 0.3f) {
                    asteroidType = AsteroidType.Large;
                } else {
                    asteroidType = AsteroidType.Small;
                }

                Asteroid.SpawnAsteroid(posA, asteroidType);
            }
        }
    }

    public static GameObject SpawnEnemy(Vector2 pos) {
        GameObject enemyGo = Instantiate(ResourceLoader.prefabShip, pos, Quaternion.Euler(0, 0, Random.Range(-180f, 180f)));
        Ship enemyShip = enemyGo.GetComponent<Ship>();
        AI enemyAi = enemyGo.AddComponent<AI>();
        enemyGo.AddComponent<Despawnable>();
        
        // Select Blueprint
        Blueprint bp = GetRandomBlueprint(out var chosenBracket);
        // GetRandomBlueprint returns null when no bracket covers the current xp, which ends in the
        // exception below.
        if (bp != null) {
            bool mirror = Random.value > 0.5f;

            // Select Tier
            Tier chosenTier = Tier.tiers[0];
            // Later tiers overwrite earlier ones, so the highest reached tier wins. E.g. a bracket
            // with min 150 scales to 195, so tiers 1 to 4 start at xp 695, 845, 945 and 1195.
            for (int i = 1; i < Tier.tiers.Length; ++i) {
                int xpStart = tierXPOffsets[i] + Mathf.RoundToInt(chosenBracket.min*tierXPSlope);
                if (xp >= xpStart) {
                    chosenTier = Tier.tiers[i];
                }
            }
            
            // Add Parts
            foreach (Blueprint.Datum partD in bp.data) {
                GameObject prefab = partD.prefab;
                int x = mirror?-partD.x:partD.x;
                // y is always negated; x is negated too only when mirroring, which flips the ship
                // left to right.
                int y = -partD.y;
                int rot = partD.rot;

                var part = enemyShip.MountPart(prefab, new Vector2i(x,y), rot);
                part.SetTier(chosenTier);
            }

            // Add AI
            enemyAi.aggressive = bp.aggressive;
        } else {
            throw new UnityException();
        }

        // The bounty is computed after all parts are mounted and tiered.
        enemyShip.CalculateBounty();
        return enemyGo;
    }

    public static void GiveXP(int inc) {
        if (inc <= 0) {
            return;
        }
        
        // Below the high score gains count double until the high score is reached. E.g. xp 100,
        // high score 200, gain 80: doubled is 160, which overshoots, so 100 missing points use 50
        // of the gain and the other 30 count once, giving 230.
        if (xp >= xpHighScore) {
            xp += inc;
        } else {
            int nominalXP = inc*2;
            if (xp + nominalXP <= xpHighScore) {
                xp += nominalXP;
            } else {
                int missingXPToHighScore = xpHighScore - xp;
                // Integer division floors, so an odd gap uses one point less of the gain.
                int remainingIncXP = inc - missingXPToHighScore/2;
                xp = xpHighScore + remainingIncXP;
            }
        }
        
        if (xpHighScore < xp) {
            xpHighScore = xp;
        }

        Debug.Log("XP: "+xp+" <= (HS) "+xpHighScore);
    }

    /// <summary>
    /// The minimum is inclusive and the maximum exclusive; the default maximum leaves a bracket
    /// open-ended.
    /// </summary>
    static BlueprintXPBracket AddBlueprintXPBracket(Blueprint[] bps, int min, int max=int.MaxValue) {
        BlueprintXPBracket bracket = new BlueprintXPBracket(bps, min, max);
        blueprintXPBrackets.Add(bracket);
        return bracket;
    }

    public static void Initialize() {
        // Clamps a negative stored xp and raises the high score to match before any spawning.
        if (xp < 0) {
            xp = 0;
        }

        if (xpHighScore < xp) {
            xpHighScore = xp;
        }

        // Brackets overlap, e.g. at xp 80 both of the first two are eligible.
        BlueprintXPBracket xpL1P = AddBlueprintXPBracket(Blueprint.bpLevel1P, 0, 100);
        AddBlueprintXPBracket(Blueprint.bpLevel1A, 75, 1000);
        AddBlueprintXPBracket(Blueprint.bpLevel2, 150);
        AddBlueprintXPBracket(Blueprint.bpLevel3, 300);

        BlueprintXPBracket xpL1S = AddBlueprintXPBracket(Blueprint.bpLevel1S, 500);
        BlueprintXPBracket xpL2S = AddBlueprintXPBracket(Blueprint.bpLevel2S, 650);
        BlueprintXPBracket xpL3S = AddBlueprintXPBracket(Blueprint.bpLevel3S, 750);        
        
        BlueprintXPBracket xpShield = AddBlueprintXPBracket(Blueprint.bpShield, 1000);
        
        AddBlueprintXPBracket(Blueprint.bpRailgun, 1500);
        AddBlueprintXPBracket(Blueprint.bpSpecialty, 2000);

        // Offsets relative to the first bracket's minimum of 0 give 0, 500, 650, 750 and 1000 for
        // tiers 0 to 4.
        tierXPOffsets = new int[] {0, xpL1S.min-xpL1P.min, xpL2S.min-xpL1P.min, xpL3S.min-xpL1P.min, xpShield.min-xpL1P.min};

        lastSpawningCheck = Time.time;
    }

    static Blueprint GetRandomBlueprint(out BlueprintXPBracket chosenBracket) {
        List<BlueprintXPBracket> validBrackets = new List<BlueprintXPBracket>();

        int numTotalBlueprints = 0;
        foreach (BlueprintXPBracket bracket in blueprintXPBrackets) {
            if (bracket.min <= xp && xp < bracket.max) {
                validBrackets.Add(bracket);
                numTotalBlueprints += bracket.bps.Length;
            }
        }
        // The integer range excludes the upper bound; with no eligible blueprints it returns 0,
        // the loop finds nothing and null is returned.
        int bpIndex = Random.Range(0, numTotalBlueprints);

        int bpIterIndex = 0;
        foreach (BlueprintXPBracket bracket in validBrackets) {
            Blueprint[] bps = bracket.bps;
            int nextBPIterIndex = bpIterIndex + bps.Length;
            // Walks the brackets as one combined list, e.g. with sizes 3 and 4, index 5 picks
            // element 2 of the second bracket.
            if (bpIterIndex <= bpIndex && bpIndex < nextBPIterIndex) {
                chosenBracket = bracket;
                return bps[bpIndex-bpIterIndex];
            }

            bpIterIndex = nextBPIterIndex;
        }

        chosenBracket = null;
        return null;
    }
}
