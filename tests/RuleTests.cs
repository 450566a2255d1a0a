// The rules the jobs rest on: saving formats, mounting, batteries, blueprints and spawning, XP,
// angles, audio pool and pause marks, case prizes, and the physics the game's code relies on.
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RuleTests {
    [Fact]
    public void DatFileRoundTripsAndReplacesKeys() {
        Directory.CreateDirectory(Path.Combine(Play.DataDir, "data"));
        // DatFile looks under Application.persistentDataPath, so this test points it at the shared
        // data folder itself, since it does not call Play.Start.
        Application.persistentDataPath = Play.DataDir;
        DatFile file = new DatFile("rules.dat");
        file.DeleteFile();
        file.SetInt("count", 1);
        file.SetString("name", "a longer value");
        file.SetFloat("zoom", 0.25f);
        file.SetBool("premium", true);
        file.SetBytes("blob", new byte[] { 1, 2, 3 });
        // Overwrites count with 42 and name with a shorter string, and clears zoom, before
        // flushing. The file read back must therefore hold only the latest values, and 4 keys:
        // count, name, premium and blob.
        file.SetInt("count", 42);
        file.SetString("name", "short");
        file.ClearValue("zoom");
        file.Flush();
        DatFile read = new DatFile("rules.dat");
        Assert.Equal(42, read.GetInt("count"));
        Assert.Equal("short", read.GetString("name"));
        Assert.False(read.HasValue("zoom"));
        Assert.True(read.GetBoolean("premium"));
        Assert.Equal(new byte[] { 1, 2, 3 }, read.GetBytes("blob"));
        Assert.Equal(4, read.GetKeys().Count);
        read.DeleteFile();
        // After DeleteFile, a fresh DatFile over the same name must find nothing.
        Assert.True(new DatFile("rules.dat").isEmpty);
    }

    [Fact]
    public void UnboundStreamKeepsDataAcrossBlockBoundaries() {
        WriterWrapper writer = new WriterWrapper();
        for (int i = 0; i < 50; i++) writer.Write(i * 1000 + 0.5f);
        writer.Write("across the block edge");
        writer.WriteVector2i(new Vector2i(-3, 7));
        byte[] bytes = writer.FlushAndReturn();
        // The expected 230 bytes are 50 floats × 4 = 200, plus 22 for the 21-character string and
        // one more byte, plus 8 for the two ints of the Vector2i.
        Assert.Equal(50 * 4 + 22 + 8, bytes.Length);
        ReaderWrapper reader = new ReaderWrapper(bytes);
        for (int i = 0; i < 50; i++) Assert.Equal(i * 1000 + 0.5f, reader.ReadSingle());
        Assert.Equal("across the block edge", reader.ReadString());
        Assert.Equal(new Vector2i(-3, 7), reader.ReadVector2i());

        UnboundStream stream = new UnboundStream();
        // Seeking to 60 on an empty stream and writing bytes 1 to 10 fills positions 60 to 69.
        // Reading four bytes from 62 must give 3, 4, 5 and 6.
        stream.Seek(60, SeekOrigin.Begin);
        stream.Write(Enumerable.Range(1, 10).Select(i => (byte)i).ToArray(), 0, 10);
        stream.Position = 62;
        byte[] back = new byte[4];
        Assert.Equal(4, stream.Read(back, 0, 4));
        Assert.Equal(new byte[] { 3, 4, 5, 6 }, back);
        stream.Position = 70;
        // With Position at 70, FlushAndReturn must return 70 bytes, and the last one, index 69,
        // must hold the final written value 10.
        Assert.Equal(70, stream.FlushAndReturn().Length);
        Assert.Equal(10, stream.output[69]);
    }

    static T RoundTrip<T>(System.Func<WriterWrapper, WriterWrapper> write, System.Func<ReaderWrapper, T> read) {
        // Writes with a fresh WriterWrapper, flushes to a byte array and reads that array back, so
        // each piece goes through its real saved bytes.
        return read(new ReaderWrapper(write(new WriterWrapper()).FlushAndReturn()));
    }

    [Fact]
    public void SavedPiecesComeBackAsTheyWere() {
        Play.Start("demo");
        Play.Do("frames 2");
        // A lone shield of tier 3, rotated 90 degrees, with health 77 and a set velocity. The
        // round trip must keep its type, tier, health, rotation, velocity and position.
        PartBase lone = PartBase.SpawnLonePart(ResourceLoader.prefabPartShield, new Vector2(5, 6), Tier.tiers[3], Quaternion.Euler(0, 0, 90));
        lone.health = 77;
        lone.GetComponent<Rigidbody2D>().velocity = new Vector2(1, -2);
        PartBase loneBack = RoundTrip(w => w.WriteLonePart(lone), r => r.RecreateLonePart());
        Assert.IsType<PartShield>(loneBack);
        Assert.Equal(3, loneBack.GetTier().level);
        Assert.Equal(77, loneBack.health);
        Assert.Equal(90f, loneBack.GetComponent<Rigidbody2D>().rotation, 1);
        Assert.Equal(new Vector2(1, -2), loneBack.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(lone.transform.position, loneBack.transform.position);

        Ship enemy = RandomSpawner.SpawnEnemy(new Vector2(20, 0)).GetComponent<Ship>();
        enemy.GetComponent<AI>().aggressive = true;
        enemy.CalculateBounty();
        Ship enemyBack = RoundTrip(w => w.WriteEnemyShip(enemy), r => r.RecreateEnemyShip());
        Assert.True(enemyBack.GetComponent<AI>().aggressive);
        Assert.NotNull(enemyBack.GetComponent<Despawnable>());
        Assert.Equal(enemy.bounty, enemyBack.bounty);
        // Dictionary key order is not fixed, so both key sets are sorted by x × 100 + y before
        // comparing. This gives distinct sort values while every |y| stays below 50.
        Assert.Equal(enemy.parts.Keys.OrderBy(k => k.x * 100 + k.y), enemyBack.parts.Keys.OrderBy(k => k.x * 100 + k.y));
        Assert.All(enemy.parts, p => Assert.Equal(p.Value.rot, enemyBack.parts[p.Key].rot));

        Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(-20, 3), Quaternion.identity).GetComponent<Case>();
        box.prize = new ItemCash(75);
        box.claimed = true;
        Case boxBack = RoundTrip(w => w.WriteCase(box), r => r.RecreateCase());
        Assert.Equal(75, Assert.IsType<ItemCash>(boxBack.prize).cash);
        Assert.True(boxBack.claimed);
        Assert.Equal(new Vector3(-20, 3), boxBack.transform.position);

        Asteroid rock = Asteroid.SpawnAsteroid(new Vector2(-8, -9), 3, 2).GetComponent<Asteroid>();
        Asteroid rockBack = RoundTrip(w => w.WriteAsteroid(rock), r => r.RecreateAsteroid());
        Assert.Equal(3, rockBack.GetSize());
        Assert.Equal(2, rockBack.skinID);
        // The rock was just spawned, so the restored health is expected to equal its maxHealth.
        Assert.Equal(rock.maxHealth, rockBack.health);
        Assert.Equal(new Vector3(-8, -9), rockBack.transform.position);
        Play.NoErrors();
    }

    [Fact]
    public void PartsMountOnFacingJointsOnlyAndCutOffPartsFallOff() {
        Play.Start("demo");
        Play.Do("frames 2");
        Ship ship = Ship.local;
        // The ship starts with one part, at (0,0). A block at (2,0) touches nothing and is
        // refused. A turret at (1,0) is refused while one at (0,1) is accepted. A block at (0,2),
        // beyond the turret, is refused.
        Assert.False(ship.TryMountPart(ResourceLoader.prefabPartBlock, new Vector2i(2, 0), 0));
        Assert.False(ship.TryMountPart(ResourceLoader.prefabPartTurret, new Vector2i(1, 0), 0));
        Assert.True(ship.TryMountPart(ResourceLoader.prefabPartTurret, new Vector2i(0, 1), 0));
        Assert.False(ship.TryMountPart(ResourceLoader.prefabPartBlock, new Vector2i(0, 2), 0));
        Assert.True(ship.TryMountPart(ResourceLoader.prefabPartBlock, new Vector2i(1, 0), 0));
        Assert.True(ship.TryMountPart(ResourceLoader.prefabPartBlock, new Vector2i(2, 0), 0));
        Assert.True(ship.TryMountPart(ResourceLoader.prefabPartThruster, new Vector2i(2, -1), 2));
        Assert.Equal(5, ship.parts.Count);
        // Once the turret sits at (0,1), no joint at (0,1) may remain.
        Assert.DoesNotContain(ship.joints.Keys, j => j.posi.Equals(new Vector2i(0, 1)));

        PartBase cut = ship.GetPart(new Vector2i(1, 0));
        PartBase hanging = ship.GetPart(new Vector2i(2, -1));
        // Removing the block at (1,0) cuts off the block at (2,0) and the thruster at (2,-1).
        // After a frame, the thruster must be a lone part with its own Rigidbody2D, and the ship
        // keeps 2 parts: the core and the turret.
        ship.DestroyPart(cut.gameObject);
        Play.Do("frames 1");
        Assert.True(cut == null);
        Assert.True(hanging.GetIsLone());
        Assert.NotNull(hanging.GetComponent<Rigidbody2D>());
        Assert.Equal(2, ship.parts.Count);
        Assert.Equal(1.25f, ship.GetComponent<Rigidbody2D>().mass);
        Play.NoErrors();
    }

    [Fact]
    public void BatteryChargeIsSharedByChargeWhenUsedAndByRoomWhenFilled() {
        Play.Start("demo");
        Ship ship = Ship.local;
        PartBattery small = (PartBattery)ship.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, -1), 0);
        PartBattery big = (PartBattery)ship.MountPart(ResourceLoader.prefabPartBattery, new Vector2i(0, 1), 0);
        big.SetTier(2);
        Play.Do("frames 2");
        // Both batteries together hold 300, and the later splits show the capacities are 100 for
        // the small one and 200 for the tier-2 one.
        Assert.Equal(new Vector2(300, 300), ship.GetBatteryChargeData());
        // Lowering the total from a full 300 to 150 splits the remaining charge 1:2, giving 50 and
        // 100.
        ship.SetBatteryCharge(150);
        Assert.Equal(50f, small.charge, 3);
        Assert.Equal(100f, big.charge, 3);
        // Raising the total from 150 to 240 adds 90. The free room is 50 and 100, so 30 and 60 go
        // in, giving 80 and 160.
        ship.SetBatteryCharge(240);
        Assert.Equal(80f, small.charge, 3);
        Assert.Equal(160f, big.charge, 3);
        // The total is clamped: -5 gives 0 and 1000 gives the full 300.
        ship.SetBatteryCharge(-5);
        Assert.Equal(0f, ship.GetBatteryChargeData().x);
        ship.SetBatteryCharge(1000);
        Assert.Equal(300f, ship.GetBatteryChargeData().x);
    }

    [Fact]
    public void BlueprintsParseAndCloneIntoAggressiveAndShotgunShips() {
        Play.Start("demo");
        TextAsset ships = ResourceLoader.textAssetEnemyShips;
        try {
            ResourceLoader.textAssetEnemyShips = new TextAsset(
                "[P]nh\nco:0,0:0 th:0,1:2 //tug\n[P]l1p\nco:0,0:0 tu:0,-1:0\nco:0,0:0 bl:1,0:0\n[P]l2\nco:0,0:0\n[P]l3\nco:0,0:0\n[A]sh\nco:0,0:0 sh:0,1:0\n[A]rg\nco:0,0:0\n[A]sp\nco:0,0:0\n");
            Blueprint.Initialize();
            Assert.Equal(2, Blueprint.bpNonHostile[0].data.Length);
            Assert.Same(ResourceLoader.prefabPartThruster, Blueprint.bpNonHostile[0].data[1].prefab);
            Assert.Equal(2, Blueprint.bpNonHostile[0].data[1].rot);
            Assert.False(Blueprint.bpLevel1P[0].aggressive);
            Assert.True(Blueprint.bpShield[0].aggressive);
            Assert.All(Blueprint.bpLevel1A, bp => Assert.True(bp.aggressive));
            // The aggressive level-1 list must share the same data array as the passive one for
            // the ship at index 1, not a copy of it.
            Assert.Same(Blueprint.bpLevel1P[1].data, Blueprint.bpLevel1A[1].data);
            // The single shotgun blueprint keeps the turret's y of -1 and carries the shotgun
            // prefab. The l2 ship has no turret, so bpLevel2S stays empty.
            Blueprint shotgun = Assert.Single(Blueprint.bpLevel1S);
            Assert.True(shotgun.aggressive);
            Assert.Same(ResourceLoader.prefabPartShotgun, shotgun.data[1].prefab);
            Assert.Equal(-1, shotgun.data[1].y);
            Assert.Empty(Blueprint.bpLevel2S);
        } finally {
            // Blueprints are static, so the real ship text is restored and parsed again even when
            // an assert fails.
            ResourceLoader.textAssetEnemyShips = ships;
            Blueprint.Initialize();
        }
    }

    [Fact]
    public void XPDoublesBelowTheHighScoreAndEnemiesFollowTheirBracket() {
        RandomSpawner.xpHighScore = 100;
        RandomSpawner.xp = 50;
        // Below the high score gains count double: 50 + 10 × 2 = 70.
        RandomSpawner.GiveXP(10);
        Assert.Equal(70, RandomSpawner.xp);
        RandomSpawner.xp = 90;
        // From 90 with a high score of 100, 5 of the 10 points, doubled, cover the 10 up to the
        // high score, and the other 5 count once: 105. The high score follows to 105.
        RandomSpawner.GiveXP(10);
        Assert.Equal(105, RandomSpawner.xp);
        Assert.Equal(105, RandomSpawner.xpHighScore);
        RandomSpawner.GiveXP(10);
        Assert.Equal(115, RandomSpawner.xp);
        // A negative gain leaves xp unchanged at 115.
        RandomSpawner.GiveXP(-4);
        Assert.Equal(115, RandomSpawner.xp);

        Play.Start("demo");
        // With xp 0, every spawned enemy must be passive with all parts at tier 0. With xp 5000,
        // every part must be at tier 4.
        RandomSpawner.xp = 0;
        for (int i = 0; i < 5; i++) {
            Ship weak = RandomSpawner.SpawnEnemy(new Vector2(30, i * 10)).GetComponent<Ship>();
            Assert.False(weak.GetComponent<AI>().aggressive);
            Assert.All(weak.parts.Values, p => Assert.Equal(0, p.GetTier().level));
        }
        RandomSpawner.xp = 5000;
        for (int i = 0; i < 5; i++) {
            Ship strong = RandomSpawner.SpawnEnemy(new Vector2(-30, i * 10)).GetComponent<Ship>();
            Assert.All(strong.parts.Values, p => Assert.Equal(4, p.GetTier().level));
        }
        RandomSpawner.xp = 0;
        Play.NoErrors();
    }

    [Fact]
    public void ModuloAndAnglesWrap() {
        // Mod always returns a value in the range [0, m), unlike C#'s %, which gives -3 for -3 %
        // 10.
        Assert.Equal(7, Util.Mod(-3, 10));
        Assert.Equal(3, Util.Mod(7, 4));
        Assert.Equal(330f, Util.Mod(-30f, 360f));
        // FixEulerAng maps an angle into [-180, 180): 270 becomes -90, 180 becomes -180, and -190
        // becomes 170.
        Assert.Equal(-90f, Util.FixEulerAng(270));
        Assert.Equal(-180f, Util.FixEulerAng(180));
        Assert.Equal(170f, Util.FixEulerAng(-190));
        // -90 degrees must give rotation step 3, the same step that 270 = 3 × 90 gives.
        Assert.Equal(3, PartBase.EulerToRot(-90));
    }

    [Fact]
    public void AudioPoolRunsOutReclaimsFinishedSoundsAndKeepsPauseMarks() {
        Play.Start("mainmenu");
        Play.Do("frames 30");
        // Sixteen looping thruster sounds all get a handle, and the next Play returns -1, so every
        // slot is taken.
        int[] loops = Enumerable.Range(0, 16).Select(i => Audio.Play(Audio.clipThruster, false, 1, 1, true)).ToArray();
        Assert.DoesNotContain(-1, loops);
        Assert.Equal(-1, Audio.Play(Audio.clipCoin));
        // Stopping one loop frees a slot for the short coin sound. Thirty frames later that sound
        // has ended, and its slot can be reused.
        Audio.Stop(loops[0]);
        int shortSound = Audio.Play(Audio.clipCoinCutoff);
        Assert.NotEqual(-1, shortSound);
        Play.Do("frames 30");
        Assert.NotEqual(-1, Audio.Play(Audio.clipCoin));

        // loops[0] is stopped, so 15 loops remain. loops[1] is paused on its own, then everything
        // is paused twice and resumed once. That leaves 14 playing, since ResumeAll does not undo
        // the single pause.
        Audio.Pause(loops[1]);
        Audio.PauseAll();
        Audio.PauseAll();
        Audio.ResumeAll();
        AudioSource[] sources = Object.FindObjectsOfType<AudioSource>();
        Assert.Equal(14, sources.Count(s => s.isPlaying && s.clip.name == "thruster"));
        // The 15 loops and the coin started earlier fill all 16 slots, so no new sound fits.
        Assert.Equal(-1, Audio.Play(Audio.clipCoin));
        Audio.Resume(loops[1]);
        Assert.Equal(15, sources.Count(s => s.isPlaying && s.clip.name == "thruster"));
        foreach (int loop in loops) Audio.Stop(loop);
        Play.NoErrors();
    }

    [Fact]
    public void CasePrizesWidenWithPremiumAndAClaimPaysOut() {
        Play.Start("demo");
        Play.Do("frames 2");
        // Without premium, 300 draws must never yield a shotgun part, while the non-premium draw
        // can yield 50 cash.
        string[] unpaid = Enumerable.Range(0, 300).Select(i => Case.GenerateItem(true).ToString()).Distinct().ToArray();
        Assert.DoesNotContain("Part: Shotgun", unpaid);
        Assert.Contains(Enumerable.Range(0, 300), i => Case.GenerateItem(false).ToString() == "Cash: 50");
        int cash = CoinController.cash;
        CoinController.unabsorbedCash = 0;
        try {
            InAppPurchases.hasBoughtPremium = true;
            Assert.Contains(Enumerable.Range(0, 300), i => Case.GenerateItem(true).ToString() == "Part: Shotgun");
            Case box = Object.Instantiate(ResourceLoader.casePrefab, new Vector3(0, 20), Quaternion.identity).GetComponent<Case>();
            box.prize = new ItemCash(125);
            // Opening the case and claiming it must, after one frame, pay 125 into cash, destroy
            // the case and leave the game unpaused.
            CaseUI.instance.Open(box);
            CaseUI.instance.TryClaim();
            Play.Do("frames 1");
            Assert.Equal(cash + 125, CoinController.cash);
            Assert.True(box == null);
            Assert.False(PauseController.paused);
        } finally {
            InAppPurchases.hasBoughtPremium = false;
            CoinController.cash = cash;
            SaveLoad.SaveMeta();
        }
    }

    [Fact]
    public void ThrustersPushAndTurnDragSlowsBulletsStopAtTheFirstSolidAndRoomIsChecked() {
        Play.Start("demo");
        Play.Do("frames 2");
        Ship ship = Ship.local;
        ship.MountPart(ResourceLoader.prefabPartBlock, new Vector2i(1, 0), 0);
        ship.MountPart(ResourceLoader.prefabPartThruster, new Vector2i(1, -1), 2);
        Rigidbody2D body = ship.GetComponent<Rigidbody2D>();
        // The thruster sits off the ship's centre at (1,-1), so 20 frames of w must push the ship
        // up and also turn it by more than 2 degrees.
        Play.Do("key w down", "frames 20", "key w up");
        Assert.True(body.velocity.y > 1);
        Assert.True(Mathf.Abs(Util.FixEulerAng(body.rotation)) > 2);
        float speed = body.velocity.magnitude;
        Play.Do("frames 60");
        // Sixty coasting frames must cut the speed below half.
        Assert.True(body.velocity.magnitude < speed * 0.5f);

        Asteroid near = Asteroid.SpawnAsteroid(new Vector2(50, 0), 1).GetComponent<Asteroid>();
        Asteroid far = Asteroid.SpawnAsteroid(new Vector2(53, 0), 1).GetComponent<Asteroid>();
        PartBase gun = PartBase.SpawnLonePart(ResourceLoader.prefabPartTurret, new Vector2(45, 0));
        FiringUtil.bullets.Clear();
        // The bullet is fired right from (46,0), towards asteroids at 50 and 53. Its recorded
        // points must stop at the near one, which loses exactly 5 health, while the far one is
        // untouched.
        Assert.True(FiringUtil.FireBullet(new Vector2(46, 0), Vector2.right, 5, gun.gameObject, Color.white, 1));
        Assert.Equal(new[] { new Vector2(46, 0), new Vector2(49.5f, 0), new Vector2(48.5f, 0) }, FiringUtil.bullets.Single().points);
        Assert.Equal(near.maxHealth - 5, near.health);
        Assert.Equal(far.maxHealth, far.health);

        // A spot on top of the asteroid at (50,0) must be refused. An empty area at (-60,60) must
        // yield a point between 3 and 4 units away.
        Assert.False(RandomSpawner.GetSpawnPos(out Vector2 taken, new Vector2(50, 0), 20, 1f, 0f, 0.5f));
        Assert.True(RandomSpawner.GetSpawnPos(out Vector2 free, new Vector2(-60, 60), 20, 1f, 3f, 4f));
        Assert.InRange(Vector2.Distance(free, new Vector2(-60, 60)), 3f, 4f);
        Play.NoErrors();
    }

    [Fact]
    public void EveryResourceLoadsAndTheDemoSpawnsEnemiesAsteroidsAndCases() {
        Play.Start("demo");
        foreach (FieldInfo field in typeof(ResourceLoader).GetFields(BindingFlags.Public | BindingFlags.Static)) {
            object value = field.GetValue(null);
            // Array fields are checked element by element. The cast to Object uses Unity's null
            // test, so destroyed or missing assets count as null.
            foreach (object asset in value is Array array ? array.Cast<object>() : new[] { value }) {
                Assert.True(asset as Object != null, field.Name);
            }
        }
        Play.Do("key w down", "frames 10", "key w up", "frames 600");
        Ship[] enemies = Object.FindObjectsOfType<Ship>().Where(s => !s.isPlayer).ToArray();
        Assert.NotEmpty(enemies);
        // After 600 frames, each enemy's part count must match the length of some level-1 passive
        // blueprint.
        Assert.All(enemies, e => Assert.Contains(Blueprint.bpLevel1P, bp => bp.data.Length == e.parts.Count));
        Assert.NotEmpty(Object.FindObjectsOfType<Asteroid>());
        Assert.NotEmpty(Object.FindObjectsOfType<Case>());
        Play.NoErrors();
    }
}
