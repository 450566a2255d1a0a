// Jobs of a game in the demo scene, each played through the host as a player would.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameTests {
    const string PauseButton = "Canvas/Pause Button";
    const string Standard = "Canvas/Pause/Panel/Standard Buttons/";

    /// <summary>Starts a fresh game and moves the player's ship, with the camera, away from the loose parts.</summary>
    static Ship FreshShipAt(Vector2 pos) {
        Play.Start("demo");
        Play.Do("frames 2");
        Ship ship = Ship.local;
        ship.GetComponent<Rigidbody2D>().position = pos;
        Main.instance.GetComponent<ChaseCam>().Snap(ship.gameObject, pos, Vector2.zero);
        return ship;
    }

    static PartBase[] LoneParts() { return Object.FindObjectsOfType<PartBase>().Where(p => p.GetIsLone()).ToArray(); }

    static void Shoot(PartBase from, Component target, int damage) {
        Vector2 origin = from.transform.position;
        FiringUtil.FireBullet(origin, (Vector2)target.transform.position - origin, damage, from.gameObject, Color.white, 1);
    }

    [Fact]
    public void NewGameHasACoreAndFiveLonePartsDriftingIn() {
        Play.Start("demo");
        Play.Do("frames 1");
        Ship ship = Ship.local;
        Assert.Equal("Ship [Player]", ship.name);
        Assert.IsType<PartCore>(Assert.Single(ship.parts.Values));
        Assert.Equal(new[] { "Block", "Block", "Thruster", "Thruster", "Turret" }, LoneParts().Select(p => p.GetDisplayName()).OrderBy(n => n));
        float before = LoneParts().Sum(p => Vector2.Distance(p.transform.position, ship.transform.position));
        Play.Do("frames 60");
        Assert.True(LoneParts().Sum(p => Vector2.Distance(p.transform.position, ship.transform.position)) < before - 10);
        Play.NoErrors();
    }

    [Fact]
    public void ContinueBringsTheSavedGameBack() {
        Ship ship = FreshShipAt(new Vector2(0, 0));
        PartBase battery = ship.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, -1), 0);
        battery.SetTier(2);
        Fireable gun = ship.MountPart(ResourceLoader.prefabPartTurret, new Vector2i(0, 1), 0).GetComponent<Fireable>();
        Play.Do("frames 2");
        gun.Fire();
        ship.SetBatteryCharge(50);
        ship.core.health = 60;
        RandomSpawner.xp = 123;
        Ship.kills = 2;
        Ship.bestPartPrefab = ResourceLoader.prefabPartRailgun.GetComponent<PartBase>();
        Ship.bestPartTier = 3;
        int enemyParts = RandomSpawner.SpawnEnemy(new Vector2(15, 0)).GetComponent<Ship>().parts.Count;
        Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(0, 20), Quaternion.identity).GetComponent<Case>();
        box.prize = ItemPart.NewShield(2);
        box.respins = 0;
        Asteroid.SpawnAsteroid(new Vector2(-15, 5), 2).GetComponent<Asteroid>().health = 17;
        Play.Do("frames 2");
        Vector2 cameraPos = Main.instance.GetComponent<ChaseCam>().regularPos;

        Play.Do("click \"" + PauseButton + "\"", "frames 2", "click \"" + Standard + "Main Menu Button\"", "frames 2");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        Play.Do("click \"Canvas/Play Button\"", "frames 45");

        ship = Ship.local;
        Assert.Equal(3, ship.parts.Count);
        PartBattery loaded = Assert.IsType<PartBattery>(ship.parts[new Vector2i(0, -1)]);
        Assert.Equal(2, loaded.GetTier().level);
        Assert.Equal(50f, ship.GetBatteryChargeData().x, 0);
        Assert.InRange(ship.core.health, 60, 62);
        Assert.InRange(FiringUtil.tick - ship.parts[new Vector2i(0, 1)].GetComponent<Fireable>().lastFiredTick, 0, 48);
        Assert.Equal(cameraPos.x, Main.instance.GetComponent<ChaseCam>().regularPos.x, 0);
        Ship enemy = Assert.Single(Object.FindObjectsOfType<Ship>(), s => !s.isPlayer);
        Assert.Equal(enemyParts, enemy.parts.Count);
        Assert.Equal(5, LoneParts().Length);
        Case loadedCase = Assert.Single(Object.FindObjectsOfType<Case>());
        Assert.Equal("Part: Shield", loadedCase.prize.ToString());
        Assert.Equal(0, loadedCase.respins);
        Assert.Contains(Object.FindObjectsOfType<Asteroid>(), a => a.health == 17 && a.GetSize() == 2);
        Assert.Equal(123, RandomSpawner.xp);
        Assert.Equal(2, Ship.kills);
        Assert.IsType<PartRailgun>(Ship.bestPartPrefab);
        Assert.Equal(3, Ship.bestPartTier);
        Play.NoErrors();
    }

    [Fact]
    public void SavingHappensEveryTenSecondsOnPauseAndAppPause() {
        Play.Start("demo");
        CoinController.cash = 7;
        CoinController.unabsorbedCash = 0;
        Assert.DoesNotContain("Game Saved", Play.Do("frames 300"));
        Assert.Contains("Game Saved", Play.Do("frames 320"));
        CoinController.CreateBurst(Ship.local.transform.position, 5);
        Assert.Contains("Game Saved", Play.Do("apppause"));
        DatFile meta = new DatFile("meta.dat");
        Assert.Equal(12, meta.GetInt("cash"));
        Assert.Equal(SaveLoad.fieldNumLaunches, meta.GetInt("numLaunches"));
        Assert.Equal(SaveLoad.fieldNumGames, meta.GetInt("numGames"));
        Assert.Equal(RandomSpawner.xpHighScore, meta.GetInt("xpHighScore"));
        Assert.Equal(Ship.killsTotal, meta.GetInt("numKillsTotal"));
        Assert.False(meta.GetBoolean("premium"));
        Assert.True(new DatFile("game.dat").HasValue("playerShip"));
        Assert.Contains("Game Saved", Play.Do("click \"" + PauseButton + "\""));
        Play.Do("click \"" + PauseButton + "\"");
        Play.NoErrors();
    }

    [Fact]
    public void KeysDPadAndDirectionalButtonsFlyTheShip() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        Rigidbody2D body = ship.GetComponent<Rigidbody2D>();
        Play.Do("key w down", "frames 30", "key w up");
        float coreOnly = body.velocity.y;
        Assert.True(coreOnly > 0.5f);
        ship.MountPart(ResourceLoader.prefabPartThruster, new Vector2i(0, -1), 2);
        body.velocity = Vector2.zero;
        Play.Do("key w down", "frames 30", "key w up");
        Assert.True(body.velocity.y > coreOnly + 1);
        body.velocity = Vector2.zero;
        Play.Do("key d down", "frames 30", "key d up");
        Assert.True(body.angularVelocity < -10);
        body.velocity = Vector2.zero;
        body.angularVelocity = 0;
        Play.Do("touchon 1 Canvas/DPad", "frames 1", "touch 1 140 200", "frames 30");
        Assert.Equal(Vector2.up, Main.dPadInput);
        Play.Do("lift 1", "frames 2");
        Assert.True(body.velocity.y > 0.5f);
        body.velocity = Vector2.zero;
        Play.Do("press \"Canvas/Directional Buttons/Down Left\"", "frames 30", "release \"Canvas/Directional Buttons/Down Left\"");
        Assert.True(body.velocity.y < -0.2f && body.angularVelocity > 10);
        Play.NoErrors();
    }
}
