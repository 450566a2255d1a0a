/*
 * Coordinates two DatFiles: game.dat for the current run and meta.dat for stats kept across runs.
 * Initialize opens both once, loads meta and counts a launch. StartGame then either builds a fresh
 * scene, when game.dat is empty, or restores the scene from the saved keys. SaveAll always writes
 * meta, but writes the game only while a player ship with a core exists in the "demo" scene. Each
 * scene collection is serialized by a WriterWrapper into one byte array under its own key, and
 * LoadGame reads it back with the matching ReaderWrapper method. A missing key is logged and
 * skipped, and the static value it would set keeps its current value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveLoad {
    public static DatFile gameFile {
        get;
        private set;
    }
    public static DatFile metaFile {
        get;
        private set;
    }

    /// <summary>
    /// numGames and numLaunches are stored in meta.dat; numPartsConnectedThisGame is stored in
    /// game.dat.
    /// </summary>
    public static int numGames;
    public static int numLaunches;
    public static int numPartsConnectedThisGame;

    /// <summary>
    /// Written on every save. On load it is only logged.
    /// </summary>
    const int gameFileVersion = 0;

    static bool initialized = false;

    /// <summary>
    /// The guard makes repeated calls do nothing. numLaunches is incremented after LoadMeta, so the
    /// loaded count is not overwritten; the new count is stored on the next SaveMeta.
    /// </summary>
    public static void Initialize() {
        if (initialized) return;
        initialized = true;

        gameFile = new DatFile("game.dat");
        metaFile = new DatFile("meta.dat");

        LoadMeta();

        numLaunches++;
    }

    /// <summary>
    /// Resets the run counters and builds a player ship with only a core at tile (0,0). Five lone
    /// parts start 10 units from the origin and move toward it at speed 6; the two thrusters are
    /// rotated 180 degrees. Counts one more game.
    /// </summary>
    static void StartFresh() {
        Debug.Log("Starting a fresh game");
        RandomSpawner.xp = 0;
        Ship.kills = 0;
        numPartsConnectedThisGame = 0;

        GameObject shipObj = GameObject.Instantiate(ResourceLoader.prefabShip,
                 Vector2.zero, Quaternion.identity);
        Ship ship = shipObj.GetComponent<Ship>();
        Ship.local = ship;

        shipObj.name = "Ship [Player]";
        ship.MountPart(ResourceLoader.prefabPartCore, new Vector2i(0, 0), 0);

        PartBase block1 = PartBase.SpawnLonePart(ResourceLoader.prefabPartBlock, new Vector2(10, 0), null, null);
        block1.GetComponent<Rigidbody2D>().velocity = new Vector2(-6, 0);
        
        PartBase block2 = PartBase.SpawnLonePart(ResourceLoader.prefabPartBlock, new Vector2(-10, 0), null, null);
        block2.GetComponent<Rigidbody2D>().velocity = new Vector2(6, 0);
        
        PartBase turret = PartBase.SpawnLonePart(ResourceLoader.prefabPartTurret, new Vector2(0, 10), null, null);
        turret.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -6);
        
        PartBase thruster1 = PartBase.SpawnLonePart(ResourceLoader.prefabPartThruster, new Vector2(-1.4f, -10), null, Quaternion.Euler(0, 0, 180));
        thruster1.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 6);
        
        PartBase thruster2 = PartBase.SpawnLonePart(ResourceLoader.prefabPartThruster, new Vector2(1.4f, -10), null, Quaternion.Euler(0, 0, 180));
        thruster2.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 6);

        numGames++;
    }

    /// <summary>
    /// When meta.dat is empty, every stat keeps its current in-memory value.
    /// </summary>
    public static void LoadMeta() {
        if (metaFile.isEmpty) {
            Debug.LogWarning("Missing metaFile!");
            return;
        }

        Debug.Log("Loading metaFile...");
        int version = metaFile.GetInt("version");
        Debug.Log("..version #" + version);

        if (metaFile.HasValue("numLaunches")) {
            numLaunches = metaFile.GetInt("numLaunches");
        } else {
            Debug.LogWarning("metaFile missing numLaunches");
        }

        if (metaFile.HasValue("numGames")) {
            numGames = metaFile.GetInt("numGames");
        } else {
            Debug.LogWarning("metaFile missing numGames");
        }

        if (metaFile.HasValue("cash")) {
            CoinController.cash = metaFile.GetInt("cash");
        } else {
            Debug.LogWarning("metaFile missing cash");
        }

        if (metaFile.HasValue("xpHighScore")) {
            RandomSpawner.xpHighScore = metaFile.GetInt("xpHighScore");
        } else {
            Debug.LogWarning("metaFile missing xpHighScore");
        }

        if (metaFile.HasValue("numKillsTotal")) {
            Ship.killsTotal = metaFile.GetInt("numKillsTotal");
        } else {
            Debug.LogWarning("metaFile missing numKillsTotal");
        }

        if (metaFile.HasValue("premium")) {
            // Uses OR, so a stored false never clears a premium flag that is already set.
            InAppPurchases.hasBoughtPremium |= metaFile.GetBoolean("premium");
        } else {
            Debug.LogWarning("metaFile missing premium");
        }

        Debug.Log("metaFile loaded");
    }

    /// <summary>
    /// The player ship is created and started before the chase cam snaps to its GameObject. The
    /// camera is restored only when a player ship was loaded.
    /// </summary>
    public static void LoadGame() {
        Debug.Log("Loading gameFile...");
        int version = gameFile.GetInt("version");
        Debug.Log("..version #" + version);

        if (gameFile.HasValue("xp")) {
            RandomSpawner.xp = gameFile.GetInt("xp");
        } else {
            Debug.LogWarning("gameFile missing xp");
        }

        if (gameFile.HasValue("numKills")) {
            Ship.kills = gameFile.GetInt("numKills");
        } else {
           Debug.LogWarning("gameFile missing numKills");
        }

        if (gameFile.HasValue("bestPartCodeName")) {
            // A code name with no matching prefab throws.
            Ship.bestPartPrefab =
                PartBase.prefabsByCodeName[gameFile.GetString("bestPartCodeName")].GetComponent<PartBase>();
        } else {
            Debug.LogWarning("gameFile missing bestPartCodeName");
        }

        if (gameFile.HasValue("bestPartTier")) {
            Ship.bestPartTier = gameFile.GetInt("bestPartTier");
        } else {
            Debug.LogWarning("gameFile missing bestPartTier");
        }

        if (gameFile.HasValue("playerShip")) {
            Ship ship = gameFile.GetReader("playerShip").RecreatePlayerShip();
            ship.Start();
            if (gameFile.HasValue("chaseCam")) {
                gameFile.GetReader("chaseCam").FixChaseCam(ship.gameObject, Main.instance.GetComponent<ChaseCam>());
            } else {
                Debug.LogWarning("gameFile missing chaseCam!");
            }
        } else {
            Debug.LogWarning("gameFile missing playerShip!");
        }

        if (gameFile.HasValue("enemyShips")) {
            gameFile.GetReader("enemyShips").RecreateEnemyShips();
        } else {
            Debug.LogWarning("gameFile missing enemyShips!");
        }
        
        if (gameFile.HasValue("loneParts")) {
            gameFile.GetReader("loneParts").RecreateLoneParts();
        } else {
            Debug.LogWarning("gameFile missing loneParts!");
        }

        if (gameFile.HasValue("numPartsConnectedThisGame")) {
            numPartsConnectedThisGame = gameFile.GetInt("numPartsConnectedThisGame");
        } else {
            Debug.LogWarning("gameFile missing numPartsConnectedThisGame!");
        }

        if (gameFile.HasValue("cases")) {
            gameFile.GetReader("cases").RecreateCases();
        } else {
            Debug.Log("gameFile missing cases");
        }

        if (gameFile.HasValue("asteroids")) {
            gameFile.GetReader("asteroids").RecreateAsteroids();
        } else {
            Debug.LogWarning("gameFile missing asteroids");
        }

        Debug.Log("gameFile Loaded");
    }

    /// <summary>
    /// True when there is no player ship, its core is gone, or the active scene is not "demo".
    /// </summary>
    public static bool disableGameSaving {
        get {
            return Ship.local == null || Ship.local.core == null || SceneManager.GetActiveScene().name != "demo";
        }
    }

    /// <summary>
    /// hasUsedInput is false for a fresh game and true for a loaded one.
    /// </summary>
    public static void StartGame() {
        if (gameFile.isEmpty) {
            hasUsedInput = false;
            StartFresh();
        } else {
            hasUsedInput = true;
            LoadGame();
        }
    }

    /// <summary>
    /// Meta is saved before the check, so stats are kept even when game saving is skipped.
    /// </summary>
    public static void SaveAll() {
        SaveMeta();
        if (disableGameSaving) {
            Debug.Log("Save lock on, skipping gameFile");
            return;
        }

        Debug.Log("Saving game");
        gameFile.SetInt("version", gameFileVersion);

        gameFile.SetInt("xp", RandomSpawner.xp);
        gameFile.SetInt("numKills", Ship.kills);
        gameFile.SetString("bestPartCodeName", Ship.bestPartPrefab.GetCodeName());
        gameFile.SetInt("bestPartTier", Ship.bestPartTier);

        // Each writer is flushed, and its bytes are stored under their own key.
        WriterWrapper playerShip = new WriterWrapper().WritePlayerShip(Ship.local);
        byte[] playerShipBytes = playerShip.FlushAndReturn();
        gameFile.SetBytes("playerShip", playerShipBytes);

        WriterWrapper chaseCam = new WriterWrapper().WriteChaseCam(Main.instance.GetComponent<ChaseCam>());
        byte[] chaseCamBytes = chaseCam.FlushAndReturn();
        gameFile.SetBytes("chaseCam", chaseCamBytes);

        // Every ship that is not the player's is saved as an enemy.
        Ship[] allShipsInScene = GameObject.FindObjectsOfType<Ship>();
        LinkedList<Ship> enemies = new LinkedList<Ship>();
        foreach (Ship ship in allShipsInScene) {
            if (!ship.isPlayer) {
                enemies.AddLast(ship);
            }
        }
        WriterWrapper enemyShips = new WriterWrapper().WriteEnemyShips(enemies);
        byte[] enemyShipBytes = enemyShips.FlushAndReturn();
        gameFile.SetBytes("enemyShips", enemyShipBytes);

        PartBase[] allPartsInScene = GameObject.FindObjectsOfType<PartBase>();
        LinkedList<PartBase> loneParts = new LinkedList<PartBase>();
        foreach (PartBase part in allPartsInScene) {
            // A part broken this frame is destroyed only at its end, so it is left out.
            if (part.GetIsLone() && part.health > 0) {
                loneParts.AddLast(part);
            }
        }
        WriterWrapper lonePartsWriter = new WriterWrapper().WriteLoneParts(loneParts);
        byte[] lonePartBytes = lonePartsWriter.FlushAndReturn();
        gameFile.SetBytes("loneParts", lonePartBytes);

        gameFile.SetInt("numPartsConnectedThisGame", numPartsConnectedThisGame);

        Case[] allCasesInScene = GameObject.FindObjectsOfType<Case>();
        WriterWrapper cases = new WriterWrapper().WriteCases(allCasesInScene);
        byte[] casesBytes = cases.FlushAndReturn();
        gameFile.SetBytes("cases", casesBytes);

        // Asteroids with health 0 or less are left out, like broken parts.
        Asteroid[] allAsteroidsInScene = System.Array.FindAll(GameObject.FindObjectsOfType<Asteroid>(), a => a.health > 0);
        WriterWrapper asteroids = new WriterWrapper().WriteAsteroids(allAsteroidsInScene);
        byte[] astBytes = asteroids.FlushAndReturn();
        gameFile.SetBytes("asteroids", astBytes);
        
        // All keys set above reach the disk in this single write.
        gameFile.Flush();
        Debug.Log("Game Saved");
    }

    public static void SaveMeta() {
        Debug.Log("Saving meta");
        metaFile.SetInt("version", 0);

        metaFile.SetInt("numLaunches", numLaunches);
        metaFile.SetInt("numGames", numGames);
        // Cash not yet absorbed is added to cash, so the saved total includes both.
        metaFile.SetInt("cash", CoinController.cash + CoinController.unabsorbedCash);
        metaFile.SetInt("xpHighScore", RandomSpawner.xpHighScore);
        metaFile.SetInt("numKillsTotal", Ship.killsTotal);

        metaFile.SetBool("premium", InAppPurchases.hasBoughtPremium);
        
        metaFile.Flush();
    }

    /// <summary>
    /// Only game.dat is removed, so meta stats remain. The in-memory values are cleared too, so a
    /// later StartGame sees an empty file and starts fresh.
    /// </summary>
    public static void DeleteGame() {
        gameFile.DeleteFile();
        Debug.Log("Deleted game save (only)");
    }

    /// <summary>
    /// Set by StartGame.
    /// </summary>
    public static bool hasUsedInput = false;
}
