/*
 * Holds static references to prefabs, icons and a text asset loaded from Resources folders, so
 * other code reads them as plain fields. LoadAll fills them all in one pass and is guarded by
 * allLoaded, so later calls return at once. Any field read before the first LoadAll is still null.
 * Resources.Load returns null for a path it cannot find instead of throwing, so a wrong path only
 * shows up when the field is used.
 */
using UnityEngine;

public class ResourceLoader {
    public static GameObject prefabShip = null;
    
    public static GameObject prefabPartBlock;
    public static GameObject prefabPartCore;
    public static GameObject prefabPartThruster;
    public static GameObject prefabPartTurret;
    public static GameObject prefabPartBattery;
    public static GameObject prefabPartShield;
    public static GameObject prefabPartShotgun;
    public static GameObject prefabPartRailgun;

    public static GameObject prefabExplosion;
    public static GameObject prefabForcefieldHit;
    public static GameObject prefabForcefieldInnerHit;
    public static GameObject prefabShockwave;

    /// <summary>
    /// Each asteroid size has four variants; the array order follows the numbers in the resource
    /// names.
    /// </summary>
    public static GameObject[] prefabAsteroidsSmall;
    public static GameObject[] prefabAsteroidsMedium;
    public static GameObject[] prefabAsteroidsLarge;

    public static GameObject prefabBuffTransfer;
    public static GameObject prefabHealthBuff;
    public static GameObject prefabUpgradeBuff;
    /// <summary>
    /// Built from the two buff fields, so it is only useful after they are loaded.
    /// </summary>
    public static GameObject[] prefabBuffs;

    public static GameObject prefabCoin;

    public static GameObject prefabCrossSceneController;

    public static TextAsset textAssetEnemyShips;

    public static GameObject tipDragPrefab;
    public static GameObject tipTouchPrefab;
    public static GameObject tipUITouchPrefab;

    public static GameObject casePrefab;

    public static GameObject iconBattery;
    public static GameObject iconBlock;
    public static GameObject iconRailgun;
    public static GameObject iconShield;
    public static GameObject iconShotgun;
    public static GameObject iconThruster;
    public static GameObject iconTurret;
    public static GameObject iconCash;

    /// <summary>
    /// Static, so loading happens at most once per loaded app domain.
    /// </summary>
    static bool allLoaded = false;

    public static void LoadAll() {
        if (allLoaded) {
            return;
        }

        // The flag is set before any loading, so this body runs only on the first call.
        allLoaded = true;

        // Paths are relative to a Resources folder and have no file extension.
        prefabCrossSceneController = Resources.Load<GameObject>("Cross Scene Controller");

        prefabShip = Resources.Load<GameObject>("Rig/Ship");
        
        prefabPartBlock = Resources.Load<GameObject>("Rig/Block");
        prefabPartCore = Resources.Load<GameObject>("Rig/Core");
        prefabPartThruster = Resources.Load<GameObject>("Rig/Thruster");
        prefabPartTurret = Resources.Load<GameObject>("Rig/Turret");
        prefabPartBattery = Resources.Load<GameObject>("Rig/Battery");
        prefabPartShield = Resources.Load<GameObject>("Rig/Shield");
        prefabPartShotgun = Resources.Load<GameObject>("Rig/Shotgun");
        prefabPartRailgun = Resources.Load<GameObject>("Rig/Railgun");

        prefabExplosion = Resources.Load<GameObject>("Explosion");
        prefabForcefieldHit = Resources.Load<GameObject>("ForcefieldHit");
        prefabForcefieldInnerHit = Resources.Load<GameObject>("ForcefieldInnerHit");
        prefabShockwave = Resources.Load<GameObject>("Shockwave/Shockwave");

        prefabAsteroidsSmall = new [] {
            Resources.Load<GameObject>("Asteroids/Small Asteroid 1"),
            Resources.Load<GameObject>("Asteroids/Small Asteroid 2"),
            Resources.Load<GameObject>("Asteroids/Small Asteroid 3"),
            Resources.Load<GameObject>("Asteroids/Small Asteroid 4")
        };
        
        prefabAsteroidsMedium = new [] {
            Resources.Load<GameObject>("Asteroids/Medium Asteroid 1"),
            Resources.Load<GameObject>("Asteroids/Medium Asteroid 2"),
            Resources.Load<GameObject>("Asteroids/Medium Asteroid 3"),
            Resources.Load<GameObject>("Asteroids/Medium Asteroid 4")
        };
        
        prefabAsteroidsLarge = new [] {
            Resources.Load<GameObject>("Asteroids/Large Asteroid 1"),
            Resources.Load<GameObject>("Asteroids/Large Asteroid 2"),
            Resources.Load<GameObject>("Asteroids/Large Asteroid 3"),
            Resources.Load<GameObject>("Asteroids/Large Asteroid 4")
        };

        prefabBuffTransfer = Resources.Load<GameObject>("Buffs/Buff Transfer");
        prefabHealthBuff = Resources.Load<GameObject>("Buffs/Health Buff/Health Buff");
        prefabUpgradeBuff = Resources.Load<GameObject>("Buffs/Upgrade Buff/Upgrade Buff");

        // Must come after the two buff loads above, or the array would hold nulls.
        prefabBuffs = new[] {
            prefabHealthBuff,
            prefabUpgradeBuff
        };

        prefabCoin = Resources.Load<GameObject>("Coin/Coin");

        // Loaded as raw text rather than a prefab.
        textAssetEnemyShips = Resources.Load<TextAsset>("Enemy Ships");

        tipDragPrefab = Resources.Load<GameObject>("Guide/Drag Tip");
        tipTouchPrefab = Resources.Load<GameObject>("Guide/Touch Tip");
        tipUITouchPrefab = Resources.Load<GameObject>("Guide/UI Touch Tip");

        casePrefab = Resources.Load<GameObject>("Case");
        
        // Icons are loaded as GameObject prefabs, not sprites.
        iconBattery = Resources.Load<GameObject>("Icons/Battery Icon");
        iconBlock = Resources.Load<GameObject>("Icons/Block Icon");
        iconRailgun = Resources.Load<GameObject>("Icons/Railgun Icon");
        iconShield = Resources.Load<GameObject>("Icons/Shield Icon");
        iconShotgun = Resources.Load<GameObject>("Icons/Shotgun Icon");
        iconThruster = Resources.Load<GameObject>("Icons/Thruster Icon");
        iconTurret = Resources.Load<GameObject>("Icons/Turret Icon");
        iconCash = Resources.Load<GameObject>("Icons/Cash Icon");
    }
}
