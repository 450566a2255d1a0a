/*
 * Extends BinaryReader to rebuild game objects from saved bytes: vectors, rigidbody state, ship
 * parts, ships, asteroids and cases. Each Recreate method reads its fields in a fixed order, so
 * the bytes must follow the layout the WriterWrapper side produced, field by field. A list is an
 * Int32 count followed by that many records. A part is instantiated from
 * PartBase.prefabsByCodeName by the name read first, then its tier and health are read. It is then
 * either mounted on a ship or given its own rigidbody as a lone part. Part-specific data is read
 * last.
 */
using System.Runtime.CompilerServices;
using System.IO;
using UnityEngine;

public class ReaderWrapper : BinaryReader {

    public readonly Stream input;

    public ReaderWrapper(Stream input)
        : base(input) {
        this.input = input;
    }

    public ReaderWrapper()
        : this(new UnboundStream()) { }

    public ReaderWrapper(byte[] bytes)
        : this(new MemoryStream(bytes)) { }

    /// <summary>
    /// Reads x, then y, as two floats.
    /// </summary>
    public Vector2 ReadVector2() {
        return new Vector2(ReadSingle(), ReadSingle());
    }

    /// <summary>
    /// Reads, in order, position, velocity, rotation and angular velocity. The transform is also
    /// moved to the new position, keeping its existing z, because Rigidbody2D.position has no z.
    /// </summary>
    public void FixRigidbody2D(Rigidbody2D rb) {
        rb.position = ReadVector2();
        Vector3 position = rb.position;
        position.z = rb.transform.position.z;
        rb.transform.position = position;
        rb.velocity = ReadVector2();
        rb.rotation = ReadSingle();
        rb.angularVelocity = ReadSingle();
    }

    public Vector2i ReadVector2i() {
        return new Vector2i(ReadInt32(), ReadInt32());
    }

    /// <summary>
    /// Reads the code name, tier and health. isInstantiated is set before SetTier runs.
    /// </summary>
    PartBase RecreateUniversalPart() {
        string name = ReadString();

        GameObject part = GameObject.Instantiate(PartBase.prefabsByCodeName[name]);
        PartBase partCode = part.GetComponent<PartBase>();
        partCode.isInstantiated = true;

        int tier = ReadInt32();
        partCode.SetTier(tier);

        int health = ReadInt32();
        partCode.health = health;

        return partCode;
    }

    /// <summary>
    /// After the common fields, reads the grid tile and rotation and mounts the part on the ship.
    /// Start is called explicitly before the part-specific data is read.
    /// </summary>
    public PartBase RecreateShipPart(Ship shipCode) {
        PartBase part = RecreateUniversalPart();
        GameObject partObj = part.gameObject;

        Vector2i tile = ReadVector2i();
        int rot = ReadInt32();
        shipCode.MountPart(partObj, tile, rot);

        part.Start();
        part.DeserializeSpecificData(this);
        return part;
    }

    public PartBase RecreateLonePart() {
        PartBase part = RecreateUniversalPart();
        GameObject partObj = part.gameObject;
        // The rigidbody is added before FixRigidbody2D reads saved state into it.
        Util.AddRigRigidbody2D(partObj);
        Rigidbody2D rb = part.GetComponent<Rigidbody2D>();
        FixRigidbody2D(rb);

        part.Start();
        part.DeserializeSpecificData(this);
        return part;
    }

    public PartBase[] RecreateLoneParts() {
        int count = ReadInt32();
        PartBase[] parts = new PartBase[count];
        for (int i = 0; i < count; i++) {
            parts[i] = RecreateLonePart();
        }
        return parts;
    }

    /// <summary>
    /// Layout: rigidbody state, part count and parts, aggressive flag, bounty. The ship also
    /// receives AI and Despawnable components.
    /// </summary>
    public Ship RecreateEnemyShip() {
        GameObject shipObj = GameObject.Instantiate(ResourceLoader.prefabShip);
        Ship ship = shipObj.GetComponent<Ship>();

        FixRigidbody2D(shipObj.GetComponent<Rigidbody2D>());

        //Spawn ship parts
        int numParts = ReadInt32();
        for (int i = 0; i < numParts; i++) {
            RecreateShipPart(ship);
        }

        //Add component
        bool aggressive = ReadBoolean();
        AI ai = shipObj.AddComponent<AI>();
        ai.aggressive = aggressive;

        Despawnable despawnable = shipObj.AddComponent<Despawnable>();

        //Bounty
        int bounty = ReadInt32();
        ship.bounty = bounty;

        return ship;
    }

    public Ship[] RecreateEnemyShips() {
        int numEnemies = ReadInt32();

        Ship[] enemies = new Ship[numEnemies];
        for (int i = 0; i < numEnemies; i++) {
            enemies[i] = RecreateEnemyShip();
        }

        return enemies;
    }

    /// <summary>
    /// Same layout as an enemy ship, minus the flag and bounty. Also makes this ship Ship.local.
    /// </summary>
    public Ship RecreatePlayerShip() {
        GameObject shipObj = GameObject.Instantiate(ResourceLoader.prefabShip);
        Ship ship = shipObj.GetComponent<Ship>();
        Ship.local = ship;
        shipObj.name = "Ship [Player]";

        FixRigidbody2D(shipObj.GetComponent<Rigidbody2D>());

        //Spawn ship parts
        int numParts = ReadInt32();
        for (int i = 0; i < numParts; i++) {
            RecreateShipPart(ship);
        }

        return ship;
    }

    /// <summary>
    /// Reads a position and a velocity and hands both to Snap with the target.
    /// </summary>
    public void FixChaseCam(GameObject target, ChaseCam cam) {
        Vector2 pos = ReadVector2();
        Vector2 vel = ReadVector2();
        cam.Snap(target, pos, vel);
    }

    /// <summary>
    /// Layout: size, variant, health, rigidbody state, then one item. The item's return value is
    /// discarded, but its bytes are still consumed, so the next record starts at the right offset.
    /// </summary>
    public Asteroid RecreateAsteroid() {
        int size = ReadInt32();
        int variant = ReadInt32();
        int health = ReadInt32();

        // Spawned at the origin; FixRigidbody2D then moves it to the saved position.
        GameObject asteroidObj = Asteroid.SpawnAsteroid(Vector2.zero, size, variant);
        Asteroid asteroid = asteroidObj.GetComponent<Asteroid>();

        asteroid.health = health;

        FixRigidbody2D(asteroid.GetComponent<Rigidbody2D>());

        Item.DeserializeAmbiguous(this);

        return asteroid;
    }

    public Asteroid[] RecreateAsteroids() {
        int count = ReadInt32();
        Asteroid[] asteroids = new Asteroid[count];
        for (int i = 0; i < count; i++) {
            asteroids[i] = RecreateAsteroid();
        }

        return asteroids;
    }

    /// <summary>
    /// Position comes first because instantiation needs it. Then come the prize, respins and the
    /// claimed flag.
    /// </summary>
    public Case RecreateCase() {
        Vector2 pos = ReadVector2();

        GameObject caseObj = GameObject.Instantiate(ResourceLoader.casePrefab, pos, Quaternion.identity);
        Case caseCode = caseObj.GetComponent<Case>();

        Item prize = Item.DeserializeAmbiguous(this);
        caseCode.prize = prize;

        int respins = ReadInt32();
        caseCode.respins = respins;

        bool claimed = ReadBoolean();
        caseCode.claimed = claimed;

        return caseCode;
    }

    public Case[] RecreateCases() {
        int count = ReadInt32();
        Case[] cases = new Case[count];
        for (int i = 0; i < count; i++) {
            cases[i] = RecreateCase();
        }

        return cases;
    }
}
