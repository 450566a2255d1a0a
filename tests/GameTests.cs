// Jobs of a game in the demo scene, each played through the host as a player would.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameTests {
    const string PauseButton = "Canvas/Pause Button";
    /// <summary>
    /// Ends in a slash so a button name can be appended; paths with spaces go to Play.Do inside
    /// escaped quotes, while space-free ones such as Canvas/DPad go bare.
    /// </summary>
    const string Standard = "Canvas/Pause/Panel/Standard Buttons/";

    /// <summary>Starts a fresh game and moves the player's ship, with the camera, away from the loose parts.</summary>
    static Ship FreshShipAt(Vector2 pos) {
        Play.Start("demo");
        // The scene runs two frames before Ship.local is read and moved.
        Play.Do("frames 2");
        Ship ship = Ship.local;
        MoveShip(ship, pos);
        return ship;
    }

    static void MoveShip(Ship ship, Vector2 pos) {
        // Sets the physics body's position, then snaps the chase camera to the same spot so the
        // view starts at the ship's new place.
        ship.GetComponent<Rigidbody2D>().position = pos;
        Main.instance.GetComponent<ChaseCam>().Snap(ship.gameObject, pos, Vector2.zero);
    }

    /// <summary>
    /// Found afresh on each call, so counts taken before and after a step compare the world at two
    /// moments.
    /// </summary>
    static PartBase[] LoneParts() { return Object.FindObjectsOfType<PartBase>().Where(p => p.GetIsLone()).ToArray(); }

    /// <summary>
    /// One bullet of the given damage, aimed along the unnormalised offset from the shooter to the
    /// target, with the shooter's game object passed along.
    /// </summary>
    static void Shoot(PartBase from, Component target, int damage) {
        Vector2 origin = from.transform.position;
        FiringUtil.FireBullet(origin, (Vector2)target.transform.position - origin, damage, from.gameObject, Color.white, 1);
    }

    /// <summary>
    /// After one frame the player ship holds only its core and five loose parts exist; over 60 more
    /// frames they must close in on it.
    /// </summary>
    [Fact]
    public void NewGameHasACoreAndFiveLonePartsDriftingIn() {
        Play.Start("demo");
        Play.Do("frames 1");
        Ship ship = Ship.local;
        Assert.Equal("Ship [Player]", ship.name);
        Assert.IsType<PartCore>(Assert.Single(ship.parts.Values));
        // Sorted before comparing, so spawn order does not matter.
        Assert.Equal(new[] { "Block", "Block", "Thruster", "Thruster", "Turret" }, LoneParts().Select(p => p.GetDisplayName()).OrderBy(n => n));
        float before = LoneParts().Sum(p => Vector2.Distance(p.transform.position, ship.transform.position));
        Play.Do("frames 60");
        // Summed, so the check passes when the five together close in by over 10 units, e.g. a
        // total of 80 falling below 70, even if one drifts outward.
        Assert.True(LoneParts().Sum(p => Vector2.Distance(p.transform.position, ship.transform.position)) < before - 10);
        Play.NoErrors();
    }

    /// <summary>
    /// Builds one of each saved kind of thing, leaves through the pause panel's main menu, presses
    /// Play and checks every value came back.
    /// </summary>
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
        // Only the count is compared after loading, since the blueprint an enemy gets can vary.
        int enemyParts = RandomSpawner.SpawnEnemy(new Vector2(15, 0)).GetComponent<Ship>().parts.Count;
        Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(0, 20), Quaternion.identity).GetComponent<Case>();
        box.prize = ItemPart.NewShield(2);
        box.respins = 0;
        Asteroid.SpawnAsteroid(new Vector2(-15, 5), 2).GetComponent<Asteroid>().health = 17;
        Asteroid brokenRock = Asteroid.SpawnAsteroid(new Vector2(-15, -15), 1).GetComponent<Asteroid>();
        PartBase brokenPart = PartBase.SpawnLonePart(ResourceLoader.prefabPartBlock, new Vector2(15, -15));
        Play.Do("frames 2");
        Vector2 cameraPos = Main.instance.GetComponent<ChaseCam>().regularPos;
        // Broken in the frame of the save: neither comes back.
        brokenRock.Damage(1000, Vector2.up);
        brokenPart.Damage(10000, new RaycastHit2D(), Vector2.up, null);

        // Pause, then Main Menu, with two frames after each click; pausing set
        // AudioListener.pause, so the check below shows leaving through the menu clears it.
        Play.Do("click \"" + PauseButton + "\"", "frames 2", "click \"" + Standard + "Main Menu Button\"", "frames 2");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        Assert.False(AudioListener.pause);
        Play.Do("click \"Canvas/Play Button\"", "frames 45");

        ship = Ship.local;
        Assert.Same(ship.gameObject, Play.Find("Ship [Player]"));
        // The core plus the battery and turret mounted above make 3.
        Assert.Equal(3, ship.parts.Count);
        PartBattery loaded = Assert.IsType<PartBattery>(ship.parts[new Vector2i(0, -1)]);
        Assert.Equal(2, loaded.GetTier().level);
        // Both values are rounded to whole numbers, so a restored 50.4 passes and 50.6 does not.
        Assert.Equal(50f, ship.GetBatteryChargeData().x, 0);
        // The fill's uvRect.x must equal 1 - charge / maxCharge to two places; a maxCharge of 200
        // would give 1 - 50/200 = 0.75.
        Assert.Equal(1 - 50f / loaded.maxCharge, Play.Get<RawImage>("Canvas/Battery/Fill").uvRect.x, 2);
        // A range, not 60 exactly: up to 2 points above the saved health are accepted.
        Assert.InRange(ship.core.health, 60, 62);
        // The turret fired before the save, so its lastFiredTick must come back within 0 to 48
        // ticks of FiringUtil.tick.
        Assert.InRange(FiringUtil.tick - ship.parts[new Vector2i(0, 1)].GetComponent<Fireable>().lastFiredTick, 0, 48);
        Assert.Equal(cameraPos.x, Main.instance.GetComponent<ChaseCam>().regularPos.x, 0);
        Ship enemy = Assert.Single(Object.FindObjectsOfType<Ship>(), s => !s.isPlayer);
        Assert.Equal(enemyParts, enemy.parts.Count);
        // The new game's five loose parts; the block broken in the save's frame is not among them.
        Assert.Equal(5, LoneParts().Length);
        Case loadedCase = Assert.Single(Object.FindObjectsOfType<Case>());
        Assert.Equal("Part: Shield", loadedCase.prize.ToString());
        Assert.Equal(0, loadedCase.respins);
        // The damaged size-2 rock keeps its 17 health, and the rock broken in the save's frame
        // leaves no zero-health asteroid behind.
        Assert.Contains(Object.FindObjectsOfType<Asteroid>(), a => a.health == 17 && a.GetSize() == 2);
        Assert.DoesNotContain(Object.FindObjectsOfType<Asteroid>(), a => a.health <= 0);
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
        // The first timed save must fall after frame 300 and by frame 620 of the game.
        Assert.DoesNotContain("Game Saved", Play.Do("frames 300"));
        Assert.Contains("Game Saved", Play.Do("frames 320"));
        CoinController.CreateBurst(Ship.local.transform.position, 5);
        Assert.Contains("Game Saved", Play.Do("apppause"));
        DatFile meta = new DatFile("meta.dat");
        // Cash was 7 with nothing unabsorbed; the 5 burst coins are still in flight at the app
        // pause, yet meta.dat holds 12 = 7 + 5, so saved cash includes unabsorbed coins.
        Assert.Equal(12, meta.GetInt("cash"));
        Assert.Equal(SaveLoad.numLaunches, meta.GetInt("numLaunches"));
        Assert.Equal(SaveLoad.numGames, meta.GetInt("numGames"));
        Assert.Equal(RandomSpawner.xpHighScore, meta.GetInt("xpHighScore"));
        Assert.Equal(Ship.killsTotal, meta.GetInt("numKillsTotal"));
        Assert.False(meta.GetBoolean("premium"));
        Assert.True(new DatFile("game.dat").HasValue("playerShip"));
        // Pausing saves; the second click resumes, as two clicks leave time running in the pause
        // test.
        Assert.Contains("Game Saved", Play.Do("click \"" + PauseButton + "\""));
        Play.Do("click \"" + PauseButton + "\"");
        Play.NoErrors();
    }

    [Fact]
    public void KeysDPadAndDirectionalButtonsFlyTheShip() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        Rigidbody2D body = ship.GetComponent<Rigidbody2D>();
        // A block's air trail after a hitch: every sample older than its life goes at once.
        AirTrail trail = new AirTrail();
        // With no updates for the next 20 frames, all five samples age together.
        for (int i = 0; i < 5; i++) { trail.Update(body.position, body); Play.Do("frames 1"); }
        Play.Do("frames 20");
        trail.Update(body.position, body);
        trail.Update(body.position, body);
        body.velocity = new Vector2(0, 20);
        trail.Draw(body, Vector2.up);
        Play.Do("frames 1");
        Assert.Equal(4, Play.Drawn().vertices.Length);
        body.velocity = Vector2.zero;
        Play.Do("key w down", "frames 30");
        // Single also fails if two playing sources use the thruster clip.
        Assert.Equal(0.5f, Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip.name == "thruster").volume);
        Play.Do("key w up");
        // Thrust from the core alone over 30 frames, the baseline for the thruster check.
        float coreOnly = body.velocity.y;
        Assert.True(coreOnly > 0.5f);
        ship.MountPart(ResourceLoader.prefabPartThruster, new Vector2i(0, -1), 2);
        // Velocity is zeroed before each run so every measurement starts from rest; with the added
        // thruster the same 30 frames must beat the baseline by over 1.
        body.velocity = Vector2.zero;
        Play.Do("key w down", "frames 30", "key w up");
        Assert.True(body.velocity.y > coreOnly + 1);
        body.velocity = Vector2.zero;
        Play.Do("key d down", "frames 30", "key d up");
        // In 2D physics a negative angular velocity is clockwise, so holding d turns the ship
        // clockwise past -10.
        Assert.True(body.angularVelocity < -10);
        body.velocity = Vector2.zero;
        body.angularVelocity = 0;
        // Finger 0 holds the fire button while finger 1 lands on the D-pad and moves to screen
        // point (140, 200), which must read as straight up.
        Play.Do("touchon 0 \"Canvas/Fire Button\"", "frames 1", "touchon 1 Canvas/DPad", "frames 1", "touch 1 140 200", "frames 30");
        Assert.Equal(Vector2.up, Main.dPadInput);
        Play.Do("lift 1", "lift 0", "frames 2");
        Assert.True(body.velocity.y > 0.5f);
        body.velocity = Vector2.zero;
        Play.Do("press \"Canvas/Directional Buttons/Down Left\"", "frames 30", "release \"Canvas/Directional Buttons/Down Left\"");
        // Down Left moves the ship down (y below -0.2) and turns it counter-clockwise (angular
        // velocity above 10).
        Assert.True(body.velocity.y < -0.2f && body.angularVelocity > 10);
        Play.NoErrors();
    }

    [Fact]
    public void WeaponsFireHitAndForcefieldsAbsorb() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        // The rock sits 4 units above the ship, in the line of fire while space is held.
        Asteroid rock = Asteroid.SpawnAsteroid(new Vector2(100, 104), 3).GetComponent<Asteroid>();
        Play.Do("frames 1", "key space down", "frames 60", "key space up");
        Assert.True(rock.health < rock.maxHealth);
        Object.Destroy(rock.gameObject);
        Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(100, 105), Quaternion.identity).GetComponent<Case>();
        Play.Do("frames 1", "press \"Canvas/Fire Button\"");
        float fastest = 0;
        for (int i = 0; i < 60; i++) {
            float before = box.inner.transform.eulerAngles.z;
            Play.Do("frames 1");
            // DeltaAngle takes the short way round, so a turn from 355 to 5 degrees counts as 10,
            // not 350; the fastest per-frame turn over 60 frames must exceed 10.
            fastest = Mathf.Max(fastest, Mathf.Abs(Mathf.DeltaAngle(before, box.inner.transform.eulerAngles.z)));
        }
        Play.Do("release \"Canvas/Fire Button\"");
        Assert.True(fastest > 10);
        Object.Destroy(box.gameObject);

        ship.MountPart(ResourceLoader.prefabPartBlock, new Vector2i(-1, 0), 0);
        ship.MountPart(ResourceLoader.prefabPartBlock, new Vector2i(1, 0), 0);
        ship.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, -1), 0);
        Fireable[] guns = {
            ship.MountPart(ResourceLoader.prefabPartTurret, new Vector2i(-1, 1), 0).GetComponent<Fireable>(),
            ship.MountPart(ResourceLoader.prefabPartShotgun, new Vector2i(1, 1), 0).GetComponent<Fireable>(),
            ship.MountPart(ResourceLoader.prefabPartRailgun, new Vector2i(0, 1), 0).GetComponent<Fireable>()
        };
        GameObject target = Object.Instantiate(ResourceLoader.prefabShip, new Vector3(100, 108), Quaternion.identity);
        target.AddComponent<AI>();
        Ship enemy = target.GetComponent<Ship>();
        enemy.MountPart(ResourceLoader.prefabPartCore, new Vector2i(0, 0), 0);
        enemy.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, 1), 0);
        // The enemy carries a shield and a battery; the checks below expect its charge to fall
        // while every enemy part stays at full health.
        enemy.MountPart(ResourceLoader.prefabPartShield, new Vector2i(0, -1), 0);
        Play.Do("frames 60", "key space down", "frames 3");
        // Within 3 frames of holding space each gun reports a shot in the last 0.1 seconds of game
        // time.
        Assert.All(guns, gun => Assert.True(gun.lastFired > Time.time - 0.1f));
        Assert.True(enemy.GetBatteryChargeData().x < 100);
        // The player's charge falls too, as the railgun draws on the battery mounted above.
        Assert.True(ship.GetBatteryChargeData().x < 100);
        Assert.All(enemy.parts.Values, part => Assert.Equal(part.maxHealth, part.health));
        Play.Do("frames 120", "key space up");
        // After 120 more frames the enemy is destroyed or has a damaged part, so the shield no
        // longer stops everything.
        Assert.True(enemy == null || enemy.parts.Values.Any(part => part.health < part.maxHealth));
        Play.NoErrors();
    }

    [Fact]
    public void DraggedPartsMountAndComeOffWithWhatHangsOnThem() {
        Play.Start("demo");
        Play.Do("frames 100");
        Ship ship = Ship.local;
        PartBase block = LoneParts().First(p => p is PartBlock && p.transform.position.x > 0);
        Vector2 at = Camera.main.WorldToScreenPoint(block.transform.position);
        // The ship sits at the origin here, so world point (1.2, 0) lies just right of the core,
        // by cell (1, 0).
        Vector2 joint = Camera.main.WorldToScreenPoint(new Vector3(1.2f, 0));
        Play.Do($"touch 1 {at.x} {at.y}", "frames 1", $"touch 1 {joint.x} {joint.y}", "frames 60", "lift 1", "frames 60");
        Assert.Same(block, ship.GetPart(new Vector2i(1, 0)));
        PartBase thruster = LoneParts().First(p => p is PartThruster);
        at = Camera.main.WorldToScreenPoint(thruster.transform.position);
        joint = Camera.main.WorldToScreenPoint(new Vector3(0, -0.6f));
        Play.Do($"touch 1 {at.x} {at.y}", "frames 1", $"touch 1 {joint.x} {joint.y}");
        // Held at (0, -0.6) below the core; the loop waits up to 300 frames for the thruster to
        // mount while the finger is still down.
        for (int i = 0; i < 300 && thruster.GetIsLone(); i++) Play.Do("frames 1");
        Assert.Same(thruster, ship.GetPart(new Vector2i(0, -1)));
        Play.Do("lift 1", "frames 60");
        PartBase other = LoneParts().First(p => p is PartBlock);
        // The second block at (2, 0) hangs off the first one at (1, 0).
        ship.MountPart(other.gameObject, new Vector2i(2, 0), 0);
        at = Camera.main.WorldToScreenPoint(block.transform.position);
        Vector2 away = Camera.main.WorldToScreenPoint(new Vector3(8, 0));
        // Dragging the first block 8 units out pulls it off together with the block beyond it, so
        // of core, thruster and two blocks only 2 parts remain.
        Play.Do($"touch 1 {at.x} {at.y}", "frames 1", $"touch 1 {away.x} {away.y}", "frames 30");
        Assert.True(block.GetIsLone() && other.GetIsLone());
        Assert.Equal(2, ship.parts.Count);
        Assert.True(block.GetComponent<Draggable>().isBeingDragged);
        // Firing for 50 frames ends the drag although the finger is still down.
        Play.Do("key space down", "frames 50", "key space up");
        Assert.False(block.GetComponent<Draggable>().isBeingDragged);
        Play.Do("lift 1", "frames 2");
        Play.NoErrors();
    }

    [Fact]
    public void EnemiesComeByBracketLockOnFireAndBreakUp() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        // Zeroed so the spawned enemy is a level-one one: not aggressive, a part count matching a
        // level-one blueprint, all parts at tier 0.
        RandomSpawner.xp = 0;
        RandomSpawner.xpHighScore = 0;
        Ship enemy = RandomSpawner.SpawnEnemy(new Vector2(100, 104)).GetComponent<Ship>();
        AI ai = enemy.GetComponent<AI>();
        Assert.False(ai.aggressive);
        Assert.Contains(Blueprint.bpLevel1P, bp => bp.data.Length == enemy.parts.Count);
        Assert.All(enemy.parts.Values, part => Assert.Equal(0, part.GetTier().level));
        Play.Do("frames 30");
        Assert.Null(ai.target);
        // Left alone it takes no target in 30 frames; once aggressive it targets the player's ship
        // within 30.
        ai.aggressive = true;
        Play.Do("frames 30");
        Assert.Same(ship.gameObject, ai.target);
        Play.Do("frames 600");
        Assert.Contains(enemy.parts.Values, part => part.GetComponent<Fireable>() != null && part.GetComponent<Fireable>().lastFired > 0);

        int kills = Ship.kills, xp = RandomSpawner.xp, coins = CoinController.unabsorbedCash, parts = enemy.parts.Count;
        enemy.core.Damage(10000, new RaycastHit2D(), Vector2.up, ship);
        enemy.core.Damage(10000, new RaycastHit2D(), Vector2.up, ship);
        Play.Do("frames 1");
        // The ship object is gone, yet its bounty is still read from the C# object below.
        Assert.True(enemy == null);
        Assert.Equal(kills + 1, Ship.kills);
        // xp and unabsorbed coins each rise by the bounty, e.g. a bounty of 6 adds 6 to both.
        Assert.Equal(xp + enemy.bounty, RandomSpawner.xp);
        Assert.Equal(coins + enemy.bounty, CoinController.unabsorbedCash);
        Assert.True(enemy.bounty > 0);
        // Every part but the core is left loose: a 4-part enemy adds at least 3 to the new game's
        // five, so 8 or more.
        Assert.True(LoneParts().Length >= 5 + parts - 1);

        RandomSpawner.xp = 50;
        Ship wanderer = RandomSpawner.SpawnEnemy(new Vector2(80, 100)).GetComponent<Ship>();
        Vector2 start = wanderer.transform.position;
        // At xp 50 the new enemy must move: the loop allows up to 120 batches of 60 frames for it
        // to get 2 units from its spawn point.
        for (int i = 0; i < 120 && Vector2.Distance(start, wanderer.transform.position) < 2; i++) Play.Do("frames 60");
        Assert.True(Vector2.Distance(start, wanderer.transform.position) >= 2);
        Play.NoErrors();
    }

    [Fact]
    public void AsteroidsSpawnBreakSplitBurstCoinsAndReleaseTheirBuff() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        // A burst of thrust and 120 frames let the spawner place asteroids around the ship.
        Play.Do("key w down", "frames 5", "key w up", "frames 120");
        Assert.NotEmpty(Object.FindObjectsOfType<Asteroid>());
        Asteroid rock = null;
        // Spawns a size-3 rock up to 20 times, destroying the previous one, until one carries a
        // drop.
        for (int i = 0; i < 20 && (rock == null || rock.drop == null); i++) {
            if (rock != null) Object.Destroy(rock.gameObject);
            rock = Asteroid.SpawnAsteroid(new Vector2(100, 110), 3).GetComponent<Asteroid>();
            Play.Do("frames 1");
        }
        Buff buff = rock.drop.GetComponent<Buff>();
        Assert.Equal(RigidbodyType2D.Kinematic, buff.GetComponent<Rigidbody2D>().bodyType);
        Vector2 where = rock.transform.position;
        int coins = CoinController.unabsorbedCash;
        Shoot(ship.core, rock, 1000);
        Shoot(ship.core, rock, 1000);
        Play.Do("frames 1");
        Assert.True(rock == null);
        // The rock bursts 6 coins, counted as unabsorbed at once, and leaves two size-2 rocks
        // within 2 units of where it was.
        Assert.Equal(coins + 6, CoinController.unabsorbedCash);
        Assert.Equal(2, Object.FindObjectsOfType<Asteroid>().Count(a => a.GetSize() == 2 && Vector2.Distance(a.transform.position, where) < 2));
        // Freed from its asteroid, the buff turns from kinematic to dynamic, becomes draggable and
        // loses its asteroid link.
        Assert.Equal(RigidbodyType2D.Dynamic, buff.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(buff.GetComponent<Draggable>().enabled);
        Assert.Null(buff.asteroid);
        ship.core.health = 50;
        buff.GetComponent<Rigidbody2D>().position = ship.core.transform.position;
        Play.Do("frames 90");
        Assert.True(buff == null);
        // Placed on the core at 50 health and used up within 90 frames; a heal leaves the core at
        // maxHealth and an upgrade leaves it at tier 1, so either passes.
        Assert.True(ship.core.health == ship.core.maxHealth || ship.core.GetTier().level == 1);

        Vector2 far = new Vector2(100, 400);
        MoveShip(ship, far);
        Play.Do("frames 300");
        // 300 units from the earlier area after 300 frames, every asteroid and buff is within 40
        // units, so those left behind are gone; asteroids exist again and a case lies within 70.
        Assert.All(Object.FindObjectsOfType<Asteroid>(), a => Assert.True(Vector2.Distance(a.transform.position, far) < 40));
        Assert.NotEmpty(Object.FindObjectsOfType<Asteroid>());
        Assert.All(Object.FindObjectsOfType<Buff>(), b => Assert.True(Vector2.Distance(b.transform.position, far) < 40));
        Assert.Contains(Object.FindObjectsOfType<Case>(), c => Vector2.Distance(c.transform.position, far) < 70);
        Play.NoErrors();
    }

    [Fact]
    public void CoinsFlyToTheWalletAndBecomeCash() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        CoinController.cash = 0;
        CoinController.unabsorbedCash = 0;
        // Five coins burst 3 units right of the ship, each counted as unabsorbed cash at once.
        CoinController.CreateBurst((Vector2)ship.transform.position + new Vector2(3, 0), 5);
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Coin").Length);
        Assert.Equal(5, CoinController.unabsorbedCash);
        Play.Do("frames 40");
        GameObject coin = GameObject.FindGameObjectsWithTag("Coin")[0];
        float distance = Vector2.Distance(coin.transform.position, CoinController.GetTargetPos());
        Play.Do("frames 30");
        // After a 40-frame start, the first coin is nearer the wallet target 30 frames later.
        Assert.True(Vector2.Distance(coin.transform.position, CoinController.GetTargetPos()) < distance);
        Play.Do("frames 60");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Coin"));
        Assert.Equal(5, CoinController.cash);
        Assert.Equal(0, CoinController.unabsorbedCash);
        Assert.Equal("$5", Play.Do("text Canvas/Wallet").Trim());
        // With several physics steps a frame, a coin that arrives counts once, and a later burst's
        // coins stay unabsorbed until they arrive.
        Time.fixedDeltaTime = 0.005f;
        // The step just set is a quarter of the 0.02 restored below, so several physics steps run
        // per frame.
        CoinController.CreateBurst(ship.transform.position, 5);
        Play.Do("frames 10");
        CoinController.CreateBurst(ship.transform.position, 5);
        // Waits up to 200 frames until the first burst's coins are gone and the second's five
        // remain.
        for (int i = 0; i < 200 && GameObject.FindGameObjectsWithTag("Coin").Length > 5; i++) Play.Do("frames 1");
        // Restored before the asserts, so a failing assert cannot leave the short step set.
        Time.fixedDeltaTime = 0.02f;
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Coin").Length);
        Assert.Equal(5, CoinController.unabsorbedCash);
        // Cash 10 = 5 + 5: each first-burst coin counted once, while the second burst's 5 stay
        // unabsorbed.
        Assert.Equal(10, CoinController.cash);
        Play.NoErrors();
    }

    [Fact]
    public void BuffsFlyToAPlayerPartAndHealOrUpgradeIt() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        PartBase block = ship.MountPart(ResourceLoader.prefabPartBlock, new Vector2i(1, 0), 0);
        Play.Do("frames 2");
        ship.core.health = 40;
        // With the ship at (100, 100) the block at cell (1, 0) is at x 101, so the heal lies 0.5
        // left of the core and the upgrade 0.2 right of the block.
        GameObject heal = Object.Instantiate(ResourceLoader.prefabHealthBuff, new Vector3(99.5f, 100), Quaternion.identity);
        GameObject upgrade = Object.Instantiate(ResourceLoader.prefabUpgradeBuff, new Vector3(101.2f, 100), Quaternion.identity);
        Play.Do("frames 2");
        Assert.False(heal.activeSelf);
        Assert.NotNull(Object.FindObjectOfType<BuffTransfer>());
        Play.Do("frames 90");
        // Within 90 frames the core is back to maxHealth from 40, the block goes from tier 0 to 1,
        // and both buff objects are destroyed.
        Assert.Equal(ship.core.maxHealth, ship.core.health);
        Assert.Equal(1, block.GetTier().level);
        Assert.True(heal == null && upgrade == null);
        Play.NoErrors();
    }

    const string CaseUIPath = "Canvas/Pause/Panel/Case UI/";

    [Fact]
    public void CasesSpawnOpenOnATapSpinRespinAndNeedPremiumToClaim() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        Play.Do("key w down", "frames 5", "key w up", "frames 120");
        Assert.NotEmpty(Object.FindObjectsOfType<Case>());
        Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(100, 104), Quaternion.identity).GetComponent<Case>();
        Play.Do("frames 2");
        Vector2 at = Camera.main.WorldToScreenPoint(box.transform.position);
        // Press, one frame, lift: a tap on the case pauses the game at timeScale 0 and shows the
        // Regular panel, with no prize drawn yet.
        Play.Do($"touch 1 {at.x} {at.y}", "frames 1", "lift 1", "frames 20");
        Assert.True(PauseController.paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Find(CaseUIPath + "Regular").activeInHierarchy);
        Assert.Null(box.prize);

        // 900 frames for the spin to end; then the prize panel reads You found and the respin
        // panel offers 1 respin.
        Play.Do("click \"" + CaseUIPath + "Regular/Spin Button\"", "frames 900");
        Item first = box.prize;
        Assert.NotNull(first);
        Assert.True(Play.Find(CaseUIPath + "Prize Panel").activeSelf);
        Assert.StartsWith("You found", Play.Do("text \"" + CaseUIPath + "Prize Panel/Header\""));
        Assert.True(Play.Find(CaseUIPath + "Respin").activeSelf);
        Assert.Contains("1 respin\n", Play.Do("text \"" + CaseUIPath + "Respin/Respin Text\""));

        // The respin uses the last one and the button turns non-interactable; the Button stub
        // ignores clicks then, so the next click leaves respins at 0.
        Play.Do("click \"" + CaseUIPath + "Prize Panel/Close Button\"", "click \"" + CaseUIPath + "Respin/Respin Button\"", "frames 900");
        Assert.Equal(0, box.respins);
        Assert.False(Play.Get<Button>(CaseUIPath + "Respin/Respin Button").interactable);
        Play.Do("click \"" + CaseUIPath + "Respin/Respin Button\"", "frames 60");
        Assert.Equal(0, box.respins);

        // Without premium a claim leaves the case unclaimed and shows the Premium Only notice.
        Play.Do("click \"" + CaseUIPath + "Respin/Claim Button\"", "frames 2");
        Assert.False(box.claimed);
        Assert.True(Play.Find("Canvas/Pause/Notifications/Premium Only").activeInHierarchy);
        Play.NoErrors();
    }

    const string ShopPath = "Canvas/Pause/Panel/Shop/";

    /// <summary>
    /// Text of the object at a path, read through Play.Do and trimmed.
    /// </summary>
    static string Text(string path) { return Play.Do("text \"" + path + "\"").Trim(); }

    [Fact]
    public void ShopShowsPartsAndSellsWhatCashPremiumAndRoomAllow() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        CoinController.cash = 5;
        Play.Do("click \"Canvas/Shop Button\"", "frames 5");
        Assert.True(PauseController.paused);
        Assert.Equal("Block", Text(ShopPath + "Details/Name"));
        Play.Do("click \"" + ShopPath + "List/Railgun/Slot 2(Clone)\"");
        // Slot 2 of a row is tier 3: Railgun slot 2 shows Tier 3, 200 health, $300, and only it
        // carries a star.
        Assert.Equal("Railgun", Text(ShopPath + "Details/Name"));
        Assert.Equal("Tier 3", Text(ShopPath + "Details/Tier"));
        Assert.Equal("high-speed turret", Text(ShopPath + "Details/Description"));
        Assert.Equal("200", Text(ShopPath + "Details/HEALTH/Num"));
        // Skip(1) leaves out the first MeasureUI under Details; the rest must be DAMAGE, SPEED and
        // SPREAD in order.
        Assert.Equal(new[] { "DAMAGE", "SPEED", "SPREAD" }, Play.Find(ShopPath + "Details").GetComponentsInChildren<MeasureUI>().Skip(1).Select(m => m.name));
        Assert.Equal("*requires battery", Text(ShopPath + "Details/Notes"));
        Assert.Equal("$300", Text(ShopPath + "Cost"));
        Assert.Equal("$5", Text(ShopPath + "Wallet"));
        Assert.True(Play.Find(ShopPath + "List/Railgun/Slot 2(Clone)/Star").activeSelf);
        Assert.False(Play.Find(ShopPath + "List/Railgun/Slot 0(Clone)/Star").activeSelf);

        int turrets = LoneParts().Count(p => p is PartTurret);
        Play.Do("click \"" + ShopPath + "List/Turret/Slot 0(Clone)\"", "click \"" + ShopPath + "Buy Button\"", "frames 2");
        // Turret slot 0 with $5 does not sell: cash is unchanged.
        Assert.Equal(5, CoinController.cash);
        CoinController.cash = 1000;
        Play.Do("click \"" + ShopPath + "List/Turret/Slot 2(Clone)\"", "click \"" + ShopPath + "Buy Button\"", "frames 2");
        // Slot 2 with $1000 needs premium: cash is unchanged and the notice shows, then the
        // notifications area is clicked.
        Assert.Equal(1000, CoinController.cash);
        Assert.True(Play.Find("Canvas/Pause/Notifications/Premium Only").activeInHierarchy);
        Play.Do("click Canvas/Pause/Notifications");

        Play.Do("click \"" + ShopPath + "List/Turret/Slot 0(Clone)\"", "click \"" + ShopPath + "Buy Button\"", "frames 10");
        // Slot 0 costs 10: cash is 990 at once while the wallet counts down, reading $999 after 10
        // frames and $990 after 240.
        Assert.Equal(990, CoinController.cash);
        Assert.Equal("$999", Text(ShopPath + "Wallet"));
        PartBase bought = Assert.Single(LoneParts(), p => p is PartTurret && Vector2.Distance(p.transform.position, ship.transform.position) < 8);
        Assert.Equal(turrets + 1, LoneParts().Count(p => p is PartTurret));
        // The bought turret is loose and hidden within 8 units of the ship; 75 frames on the
        // overlay is transparent, and 165 after that it is opaque and the part shown.
        Assert.True(bought.isHidden);
        Play.Do("frames 75");
        Assert.Equal(0f, Play.Get<CanvasGroup>(ShopPath + "Overlay").alpha);
        Play.Do("frames 165");
        Assert.Equal("$990", Text(ShopPath + "Wallet"));
        Assert.Equal(1f, Play.Get<CanvasGroup>(ShopPath + "Overlay").alpha);
        Assert.False(bought.isHidden);

        GameObject crowd = new GameObject("Crowd");
        // A radius-20 circle on this layer around the ship fills the room; buying the
        // still-selected turret then gives No Room and cash stays 990.
        crowd.layer = LayerMask.NameToLayer("Solid Bounding Circle");
        crowd.transform.position = ship.transform.position;
        crowd.AddComponent<CircleCollider2D>().radius = 20;
        Play.Do("click \"" + ShopPath + "Buy Button\"", "frames 2");
        Assert.Equal(990, CoinController.cash);
        Assert.True(Play.Find("Canvas/Pause/Notifications/No Room").activeInHierarchy);

        Object.Destroy(crowd);
        Play.Do("click \"" + ShopPath + "Close Button\"", "frames 2");
        CoinController.CreateBurst(ship.transform.position, 6);
        Play.Do("frames 120", "click \"Canvas/Shop Button\"", "frames 5");
        // With the shop closed, 6 coins are absorbed over 120 frames; on reopening, cash and
        // wallet read 996 = 990 + 6.
        Assert.Equal(996, CoinController.cash);
        Assert.Equal("$996", Text(ShopPath + "Wallet"));
        Play.NoErrors();
    }

    [Fact]
    public void PauseStopsTimeAndAudioShowsThePanelAndSaves() {
        Play.Start("demo");
        Play.Do("frames 2");
        string log = Play.Do("click \"" + PauseButton + "\"", "frames 15");
        Assert.Contains("Game Saved", log);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.True(Play.Find(Standard + "Resume Button").activeInHierarchy);
        float time = Time.time;
        Vector2 shipAt = Ship.local.transform.position;
        // Holding w while paused moves neither Time.time nor the ship.
        Play.Do("key w down", "frames 30", "key w up");
        Assert.Equal(time, Time.time);
        Assert.Equal(shipAt, (Vector2)Ship.local.transform.position);
        Play.Do("click \"" + Standard + "Resume Button\"", "frames 15");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.False(Play.Find("Canvas/Pause/Panel").activeSelf);
        // Two clicks with no frame between pause and resume, leaving timeScale at 1.
        Play.Do("click \"" + PauseButton + "\"", "click \"" + PauseButton + "\"");
        Assert.Equal(1f, Time.timeScale);
        Play.NoErrors();
    }

    [Fact]
    public void DeathDeletesTheSaveShowsStatsAndAdThenPlayAgainOrMainMenu() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        Ship.kills = 3;
        RandomSpawner.xp = 40;
        CoinController.cash = 25;
        Play.Do("apppause");
        // App pause writes game.dat under Play.DataDir/data before the death.
        Assert.True(File.Exists(Path.Combine(Play.DataDir, "data", "game.dat")));
        PartBase gun = PartBase.SpawnLonePart(ResourceLoader.prefabPartTurret, new Vector2(100, 103));
        // Play.Log captures the log of this one call: the killing shot itself deletes the save,
        // saves meta and shows an ad before any frame runs.
        string log = Play.Log(() => Shoot(gun, ship.core, 10000));
        Assert.Contains("Deleted game save", log);
        Assert.Contains("Saving meta", log);
        Assert.Contains("Interstitial ad shown", log);
        Play.Do("frames 40");
        Assert.Null(Ship.local);
        Assert.False(File.Exists(Path.Combine(Play.DataDir, "data", "game.dat")));
        Assert.True(Play.Find("Canvas/Death Screen").activeSelf);
        // The first field starts with the 3 kills; best part Core and $25 match the cash saved in
        // meta.dat.
        Assert.StartsWith("3\n", Text("Canvas/Death Screen/Fields"));
        Assert.Equal("Core", Text("Canvas/Death Screen/Best Part"));
        Assert.Equal("$25", Text("Canvas/Death Screen/Wallet"));
        Assert.Equal(25, new DatFile("meta.dat").GetInt("cash"));
        // Play Again zeroes kills and xp and starts a one-part ship.
        Play.Do("click \"Canvas/Death Screen/Play Again Button\"", "frames 2");
        Assert.Equal(0, Ship.kills);
        Assert.Equal(0, RandomSpawner.xp);
        Assert.Single(Ship.local.parts);
        Ship.kills = 3;
        RandomSpawner.xp = 400;
        SaveLoad.numPartsConnectedThisGame = 2;
        gun = PartBase.SpawnLonePart(ResourceLoader.prefabPartTurret, new Vector2(0, 3));
        Shoot(gun, Ship.local.core, 10000);
        Shoot(gun, Asteroid.SpawnAsteroid(new Vector2(0, 6), 1).GetComponent<Asteroid>(), 1);
        Play.Do("frames 40", "click \"Canvas/Death Screen/Main Menu Button\"", "frames 2");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        // After a second death, leaving by Main Menu and pressing Play still starts with kills, xp
        // and parts connected at 0.
        Play.Do("click \"Canvas/Play Button\"", "frames 45");
        Assert.Equal(0, RandomSpawner.xp);
        Assert.Equal(0, Ship.kills);
        Assert.Equal(0, SaveLoad.numPartsConnectedThisGame);
        Play.NoErrors();
    }

    [Fact]
    public void HudShowsBatteryHurtAndWarningsRadarBeepsAndTheCameraChases() {
        Ship ship = FreshShipAt(new Vector2(100, 100));
        // Twenty radar rings in one frame fit, every triangle faces the same way, and each frame's
        // mesh replaces the last one.
        for (int i = 0; i < 20; i++) MultiLineRenderer.DrawCircle(new Vector2(100, 100), i + 1, 0.03f, Color.white);
        Play.Do("frames 1");
        Mesh rings = Play.Drawn();
        Vector3[] at = rings.vertices;
        int[] triangles = rings.triangles;
        // At least 202 vertices per ring, 4040 for twenty.
        Assert.True(at.Length >= 20 * 202);
        for (int i = 0; i < triangles.Length; i += 3) {
            Vector3 a = at[triangles[i]], b = at[triangles[i + 1]], c = at[triangles[i + 2]];
            // The 2D cross product of (b - a) and (c - a) is positive for counter-clockwise
            // triangles: a (0,0), b (1,0), c (0,1) gives 1 * 1 - 0 * 0 = 1.
            Assert.True((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) > 0);
        }
        Play.Do("frames 1");
        // One frame later the earlier mesh compares equal to null, so it was destroyed when
        // replaced.
        Assert.True(rings == null);
        PartBase.SpawnLonePart(ResourceLoader.prefabPartBlock, new Vector2(103, 100));
        RandomSpawner.SpawnEnemy(new Vector2(140, 100)); // its parts are not the player's connections
        Play.Do("frames 2");
        Assert.NotNull(Object.FindObjectOfType<TipDrag>());
        Assert.False(Play.Find("Canvas/Battery").activeSelf);
        ship.MountPart(ResourceLoader.prefabPartRailgun, new Vector2i(0, 1), 0);
        Play.Do("frames 2");
        // A railgun with no battery shows this label while the battery gauge stays hidden.
        Assert.Equal("NO BATTERY\nFOR RAILGUN", Text("Canvas/Battery Required/Label"));
        ship.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, -1), 0);
        Play.Do("frames 2");
        ship.SetBatteryCharge(25);
        Play.Do("frames 2");
        Assert.False(Play.Find("Canvas/Battery Required/Label").activeSelf);
        Assert.True(Play.Find("Canvas/Battery").activeSelf);
        // At charge 25, uvRect.x is 0.75 = 1 - 25/100 under the 1 - charge / maxCharge rule, so
        // this battery's maxCharge is 100.
        Assert.Equal(0.75f, Play.Get<RawImage>("Canvas/Battery/Fill").uvRect.x, 2);
        Assert.Equal(0f, Play.Get<Image>("Canvas/Hurt Overlay").color.a);
        ship.core.health = 20;
        Play.Do("frames 60");
        // At 20 health the hurt overlay fades in past 0.1 alpha within 60 frames.
        Assert.True(Play.Get<Image>("Canvas/Hurt Overlay").color.a > 0.1f);

        RandomSpawner.SpawnEnemy(new Vector2(120, 100));
        bool beeped = false;
        // An enemy 20 units off must set off the radar beep within 900 frames.
        for (int i = 0; i < 900 && !beeped; i++) {
            Play.Do("frames 1");
            beeped = Play.Playing("radar beep");
        }
        Assert.True(beeped);

        ChaseCam cam = Main.instance.GetComponent<ChaseCam>();
        SaveLoad.metaFile.SetFloat("optionZoom", 0);
        float size = Camera.main.orthographicSize;
        Play.Do("key w down", "frames 90", "key w up");
        // With the zoom option at 0, 90 frames of thrust grow the view by over 0.5 while the
        // camera stays within 3 units of the ship.
        Assert.True(Camera.main.orthographicSize > size + 0.5f);
        Assert.True(Vector2.Distance(Camera.main.transform.position, ship.transform.position) < 3);
        cam.Shake(new Vector2(0, 1));
        Play.Do("frames 2");
        Assert.True(cam.shakePos.magnitude > 0.01f);
        Vector2 peekAt = (Vector2)ship.transform.position + new Vector2(10, 0);
        // A peek 10 units right at size 4: 45 frames on, the camera is within 0.5 of it and the
        // size is 4 to one decimal place.
        cam.Peek(peekAt, 4, 0.5f, 0.5f);
        Play.Do("frames 45");
        Assert.True(Vector2.Distance(Camera.main.transform.position, peekAt) < 0.5f);
        Assert.Equal(4f, Camera.main.orthographicSize, 1);
        foreach (BackgroundMover mover in Object.FindObjectsOfType<BackgroundMover>()) {
            // Every background mover stays within 30 units of the camera.
            Assert.True(Vector2.Distance(mover.transform.position, Camera.main.transform.position) < 30);
        }
        Play.NoErrors();
    }

    [Fact]
    public void EditorDebugKeysSpawnAndGive() {
        // Started on the WindowsEditor platform, with the mouse at screen point (900, 500).
        Play.Start("demo", platform: "WindowsEditor");
        Play.Do("frames 2", "mouse 900 500");
        Vector2 mouse = Camera.main.ScreenToWorldPoint(new Vector3(900, 500));
        // Down, one frame, up, returning the log of those steps.
        string Key(string key) { return Play.Do($"key {key} down", "frames 1", $"key {key} up"); }
        foreach (int size in new[] { 1, 2, 3 }) {
            // z, x and c spawn asteroids of size 1, 2 and 3 within 0.5 units of the mouse's world
            // point.
            Key(size == 1 ? "z" : size == 2 ? "x" : "c");
            Assert.Contains(Object.FindObjectsOfType<Asteroid>(), a => a.GetSize() == size && Vector2.Distance(a.transform.position, mouse) < 0.5f);
        }
        Assert.Contains("Bounding Circle", Key("l"));
        Key("e");
        Assert.Contains(Object.FindObjectsOfType<Ship>(), s => !s.isPlayer && Vector2.Distance(s.transform.position, mouse) < 0.5f);
        int coins = GameObject.FindGameObjectsWithTag("Coin").Length;
        Key("q");
        Assert.Equal(coins + 10, GameObject.FindGameObjectsWithTag("Coin").Length);
        // The high score is set to the current xp first; p must then add exactly 100.
        int xp = RandomSpawner.xpHighScore = RandomSpawner.xp;
        Key("p");
        Assert.Equal(xp + 100, RandomSpawner.xp);
        Key("g");
        Key("h");
        Key("i");
        // After g, h and i, both the drag tip and the touch tip exist.
        Assert.NotNull(Object.FindObjectOfType<TipDrag>());
        Assert.NotNull(Object.FindObjectOfType<TipTouch>());
        TipUITouch touch = Play.Find("Canvas/Tips").GetComponentInChildren<TipUITouch>();
        Play.Do("frames 2");
        // Two frames on, the touch tip's pointer is within 1 unit of the wallet.
        Assert.True(Vector2.Distance(touch.pointer.transform.position, Play.Find("Canvas/Wallet").transform.position) < 1);
        Play.NoErrors();
    }
}
