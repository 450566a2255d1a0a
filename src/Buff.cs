/*
 * Drives a pickup that heals or upgrades a player ship part. While it sits inside an asteroid it
 * is frozen and pinned to the rock's center of mass; OnBrokenOut frees it to swing and be dragged.
 * Each physics step it looks for an overlapping player part, and Activate hands its sprite to a
 * BuffTransfer that flies it to the part and later calls Apply. Subclasses override GetPrefab,
 * CanApply and Apply; the static maps filled by Initialize link short code names to prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DraggableBuff))]
public class Buff : MonoBehaviour
{
	/// <summary>
	/// Current push direction of the idle wobble, flipped at the swing angle limits.
	/// </summary>
	bool swingingRight;
	const float SWING_POWER = 200f;
	const float SWING_ANGLE = 15f;

	/// <summary>
	/// Once set, Update and FixedUpdate stop and Activate ignores repeat calls.
	/// </summary>
	bool activated;

	GameObject transferParticles;
	public GameObject spriteGameObject;
	public GameObject asteroid;

	public static Dictionary<string, GameObject> prefabsByCodeName;
	protected static Dictionary<GameObject, string> codeNamesByPrefab;

	/// <summary>
	/// Gives a prefabs of this class.
	/// </summary>
	virtual public GameObject GetPrefab()
	{
		throw new UnityEngine.UnityException();
	}

	/// <summary>
	/// Gives a string identifier for this class.
	/// </summary>
	public string GetCodeName()
	{
		// Needs Initialize to have run and a subclass override of GetPrefab, since the base
		// version throws.
		return codeNamesByPrefab[GetPrefab()];
	}

	public static void Initialize()
	{
		prefabsByCodeName = new Dictionary<string, GameObject>()
		{
			{ "he", ResourceLoader.prefabHealthBuff },
			{ "up", ResourceLoader.prefabUpgradeBuff },
		};

		// Reverse:

		codeNamesByPrefab = new Dictionary<GameObject, string>();

		// Builds the reverse map; Add throws if two code names share a prefab.
		foreach (KeyValuePair<string, GameObject> kvp in prefabsByCodeName)
		{
			string codeName = kvp.Key;
			GameObject prefab = kvp.Value;

			codeNamesByPrefab.Add(prefab, codeName);
		}
	}

	// Use this for initialization
	void Start () {
		// Don't add any code here unless you also want subclasses of this class to use it!
		if (asteroid != null)
		{
			Asteroid asteroidCode = asteroid.GetComponent<Asteroid>();
			// Registers as the rock's drop and turns off dragging, physics and collision until
			// OnBrokenOut.
			asteroidCode.SetDrop(gameObject);
			GetComponent<Draggable>().enabled = false;
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			GetComponent<Collider2D>().enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (activated)
			return;

		float timeDelta = Time.deltaTime;

		Rigidbody2D rb = GetComponent<Rigidbody2D>();
		Draggable draggable = GetComponent<Draggable>();

		// Buffs in their asteroids may not drop without their permission
		if (rb.bodyType != RigidbodyType2D.Kinematic && !draggable.isBeingDragged) {
			float angleRot = Util.FixEulerAng(rb.rotation);

			if (angleRot < -SWING_ANGLE)
				swingingRight = true;
			else if (angleRot > SWING_ANGLE)
				swingingRight = false;

			// Angular velocity changes by 200 degrees per second each second, pushing back once
			// the rotation passes 15 degrees either way, so the buff rocks like a pendulum.
			float swingPow = swingingRight ? SWING_POWER : -SWING_POWER;

			rb.angularVelocity += swingPow * timeDelta;
		}

		// Set position to the buff's asteroid's center of mass
		if (asteroid != null)
		{
			// Converts the rock's local center of mass to a world point so the buff follows the
			// rock as it moves and turns.
			transform.position = asteroid.transform.TransformPoint(asteroid.GetComponent<Rigidbody2D>().centerOfMass);
		}
	}

	public void OnBrokenOut()
	{
		asteroid = null;

		GetComponent<Draggable>().enabled = true;
		GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
		GetComponent<Collider2D>().enabled = true;

		if (GetComponent<ParticleSystem>() != null)
		{
			GetComponent<ParticleSystem>().Play();
		}
	}

	public void FixedUpdate()
	{
		if (activated)
			return;

		// Look around to see if we're close to any parts owned by the player's ship
		if (asteroid == null)
		{

			CircleCollider2D collider = GetComponent<CircleCollider2D>();
			// Checks every collider inside this buff's circle; the first part of the player's ship
			// found triggers Activate.
			Collider2D[] spottings = Physics2D.OverlapCircleAll(collider.bounds.center, collider.radius);

			foreach (Collider2D spotting in spottings)
			{
				// Skips colliders belonging to this buff's own hierarchy.
				if (spotting.transform.root == transform)
					continue;

				GameObject otherObject = spotting.gameObject;

				if (otherObject.GetComponent<PartBase>())
				{
					PartBase partCode = otherObject.GetComponent<PartBase>();
					Ship shipCode = partCode.GetShipCode();
					if (shipCode != null && shipCode.isPlayer == true)
					{
						Activate(partCode);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Make the buff fly into the given part and activate.
	/// </summary>
	/// <param name="partCode">The player's part to apply to.</param>
	public void Activate(PartBase partCode)
	{
		if (activated)
			return;

		// When CanApply refuses, nothing changes and the next physics step tries again.
		if (CanApply(partCode))
		{
			activated = true;
			Color colorOfTransfer = GetComponent<DraggableBuff>().color;
			Vector2 posOfTransfer = transform.position;
			GameObject transferObject = Instantiate(ResourceLoader.prefabBuffTransfer);
			transferObject.transform.position = new Vector3(posOfTransfer.x, posOfTransfer.y, transferObject.transform.position.z);
			BuffTransfer transfer = transferObject.GetComponent<BuffTransfer>();

			Util.SetParticleSystemColor(transferObject.GetComponent<ParticleSystem>(), colorOfTransfer);

			// The sprite moves to the transfer object before this object is deactivated, so it
			// stays visible while flying.
			spriteGameObject.transform.SetParent(transferObject.transform);
			transfer.Initialize(this, partCode);

			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Check if this buff can be applied to the given part instead.
	/// </summary>
	public virtual bool CanApply(PartBase partCode)
	{
		return true;
	}

	/// <summary>
	/// Applies the buff to the given part.
	/// </summary>
	/// <param name="partCode">The player's part to apply to.</param>
	public virtual void Apply(PartBase partCode)
	{
		Color colorOfTransfer = GetComponent<DraggableBuff>().color;
		partCode.AddColorBuff(colorOfTransfer);
		// Destroy is deferred, so subclass code after base.Apply still runs in this frame.
		Destroy(gameObject);
	}
}
