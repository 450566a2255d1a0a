/*
 * Runs a breakable rock whose size, 1 to 3, sets its health, explosion sound and how it splits.
 * SpawnAsteroid picks a prefab for the size, instantiates it and calls Initialize before Start
 * runs; Start then copies drag and physics material from the ship prefab. Damage lowers health
 * and, at zero, frees the carried drop through Buff.OnBrokenOut, plays effects, splits into two
 * rocks one size smaller and bursts coins. Update tints the sprite from remaining health and the
 * last hit time.
 */
using UnityEngine;

// Attach to asteroids in prefab.
// Handles skin randomization every asteroid spawn, taking damage and splitting.
public class Asteroid : MonoBehaviour
{
	// Variables dependent on other script loading
	private int size;
	/// <summary>
	/// Set by the Buff sitting inside this rock from its Start; Damage releases it when the rock
	/// breaks.
	/// </summary>
	public GameObject drop { get; private set; } // drop that appears after breaking


	/// <summary>
	/// Example: size 1 gives 10, size 2 gives 40, size 3 gives 70.
	/// </summary>
	public int maxHealth { get { return ((30 * size) - 20); } }
    public int health = 100;
	public float lastDamagedTime = Mathf.NegativeInfinity;
	/// <summary>
	/// Both arrays are indexed by size - 1, so size must stay within 1..3.
	/// </summary>
	float[] explosionSoundVolumes = { 0.4f, 0.5f, 1f };
	float[] explosionSoundPitches = { 1.15f, 1f, 0.85f };

	// Skinning variables
	const float DROP_FREQUENCY = 0.8f;
	public int skinID;

    void Start()
    {
		Rigidbody2D thisRigidbody = gameObject.GetComponent<Rigidbody2D> ();
		Rigidbody2D protoRigidbody = ResourceLoader.prefabShip.GetComponent<Rigidbody2D> ();
		thisRigidbody.useAutoMass = true;
		thisRigidbody.drag = protoRigidbody.drag;
		thisRigidbody.angularDrag = protoRigidbody.angularDrag;
		thisRigidbody.sharedMaterial = protoRigidbody.sharedMaterial;
    }

    private void Initialize(int size)
	{
		this.size = size;
		// Must run before anything reads health, since maxHealth depends on size.
		health = maxHealth;
	}

	private void Update()
	{
		// Calculate color
		float healthFraction = (float)health / maxHealth;
		Color color = Util.GenerateEntityColor(Color.white, healthFraction, lastDamagedTime);
		GetComponent<SpriteRenderer>().color = color;
	}

    public int GetSize()
    {
        return size;
    }

    public void Damage(int dmg, Vector2 dir)
    {
		// A rock already broken this frame is gone at its end; a second hit breaks nothing.
		if (health <= 0) return;
		lastDamagedTime = Time.time;
        health -= dmg;

        if (health <= 0)
        {
            health = 0;
            // Destroy is deferred to the end of the frame, so transform is still valid for the
            // effects below.
            Destroy(gameObject);

			Color dropColor = Color.white;
			if (drop != null)
			{
				Buff buff = drop.GetComponent<Buff>();
				if (buff != null)
				{
					buff.OnBrokenOut();
					// The explosion's second color takes the drop's sprite color, or stays white
					// when there is no drop.
					dropColor = buff.spriteGameObject.GetComponent<SpriteRenderer>().color;
				}
			}

			float explosionVolume = explosionSoundVolumes[size - 1];
			float explosionPitch = explosionSoundPitches[size - 1];

			Explosion.GenerateExplosion(transform.position, size * 1f, Color.white, dropColor, explosionVolume, explosionPitch);

            if (size > 1)
            {
                // Splits along the hit direction rotated a quarter turn, e.g. a hit along (1,0)
                // splits along (0,-1), so the halves fly apart sideways to the blow.
                SplitInHalf(new Vector2(dir.y, -dir.x));
            }

            // Example: a large rock yields 6 coins, a small one 4.
            CoinController.CreateBurst(transform.position, 3 + size);

			float shakeAmt = size * 0.1f;
			Vector2 shakeDir = new Vector2(dir.y, -dir.x) ;
			Main.instance.GetComponent<ChaseCam>().Shake(shakeDir * shakeAmt);

			Shockwave.CreateShockwave(transform.position, size / 3f);

			Audio.Play(Audio.clipBassExplosion, true, explosionSoundVolumes[size - 1], explosionSoundPitches[size - 1]);
		}
    }

	// Generate two small rocks from a big rock.
	private void SplitInHalf(Vector2 axis)
	{
		int newSize = size - 1;

		// Example: breaking a size-3 rock places two size-2 rocks 0.8 units either side of the
		// center, moving apart at 1 unit per second each.
		Vector3 offset = axis.normalized * newSize * 0.4f;
		Vector2 velo = axis.normalized * 1f;

		GameObject rockA = SpawnAsteroid(transform.position + offset, newSize);
		GameObject rockB = SpawnAsteroid(transform.position - offset, newSize);

		rockA.GetComponent<Rigidbody2D>().velocity = velo;
		rockB.GetComponent<Rigidbody2D>().velocity = -velo;
	}

    public void SetDrop(GameObject drop)
	{
		this.drop = drop;
	}

	/* Called to spawn a new asteroid into the world.
	 * 
	 * PARAMS
	 * pos: The position for the asteroid.
	 * size: 1 = small, 2 = medium, 3 = large.
	 * skinID: (Optional) The ID skin the asteroid should use.
	 */
	public static GameObject SpawnAsteroid(Vector2 pos, int size, int skinID = -1)
	{
		GameObject[] skinPrefabs;

		switch(size)
        {
			case 1:
				skinPrefabs = ResourceLoader.prefabAsteroidsSmall;
				break;
			case 2:
				skinPrefabs = ResourceLoader.prefabAsteroidsMedium;
				break;
			case 3:
				skinPrefabs = ResourceLoader.prefabAsteroidsLarge;
				break;
			default:
				Debug.Log("Tried to spawn an asteroid of non-existing size!");
				return null;
        }

		// -1 means a random skin; the int overload of Random.Range excludes the upper bound, so
		// the index stays inside the array. A given skinID must itself be a valid index.
		skinID = skinID == -1 ? Random.Range(0, skinPrefabs.Length) : skinID;
		GameObject prefab = skinPrefabs[skinID];

		// Spawn new instance
		GameObject asteroidObjectNew = Instantiate(prefab, pos, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
		// Asteroid code
		Asteroid asteroidCodeNew = asteroidObjectNew.GetComponent<Asteroid>();
		asteroidCodeNew.skinID = skinID;
		// Sets size and full health right after instantiation, before Start or Update run on the
		// new rock.
		asteroidCodeNew.Initialize(size);

		// The buff sits inside the rock until Damage breaks it out.
		if (Random.value < DROP_FREQUENCY)
		{
			GameObject buff = Instantiate(Util.PickRandomly(ResourceLoader.prefabBuffs), pos, Quaternion.identity);
			buff.GetComponent<Buff>().asteroid = asteroidObjectNew;
		}

		return asteroidObjectNew;
	}

	public static GameObject SpawnAsteroid(Vector2 pos, AsteroidType type)
	{
		return SpawnAsteroid(pos, (int)type);
	}
}
