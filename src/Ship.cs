/*
 * Keeps a ship's parts on an integer grid and keeps derived state in step with it: body mass, the
 * player's open joints, each part's 3×3 block-neighbour matrix, and thruster and battery sets.
 * Parts attach only through joints that match on both sides; after a removal, a flood fill from
 * the core finds what stays and cuts the rest loose. The player's ship turns input into movement
 * and fire flags its parts read each tick. Static fields count kills and track the best part
 * mounted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ship : MonoBehaviour
{
	public static int kills = 0;

	public static int killsTotal = 0;

	public static PartBase bestPartPrefab = null;

	public static int bestPartTier;

	public Dictionary<Vector2i, PartBase> parts = new Dictionary<Vector2i, PartBase>();

	public PartCore core;

	public bool fire = false;

	public int bounty;

	public bool isStarted = false;

	public static Ship local = null;

	private HashSet<PartThruster> thrusters = new HashSet<PartThruster>();

	public LinkedList<PartBattery> batteries = new LinkedList<PartBattery>();

	public float lastHit = float.NegativeInfinity;

	public Vector2 movement = Vector2.zero;

	/// <summary>
	/// Open joints only, rebuilt by RecalculateJoints and kept current only on the player's ship.
	/// </summary>
	public Dictionary<JointData, PartBase> joints = new Dictionary<JointData, PartBase>();

	public readonly Channel channelFire = new Channel();

	public readonly Channel channelFireMuffled = new Channel();

	public static void Initialize()
	{
		Ship.bestPartPrefab = ResourceLoader.prefabPartCore.GetComponent<PartBase>();
		Ship.bestPartTier = 0;
	}

	public bool isPlayer
	{
		get
		{
			return this == Ship.local;
		}
	}

	public void Start()
	{
		// isStarted makes a second call do nothing; occupied cells are skipped so parts mounted
		// before Start are not added twice.
		if (!this.isStarted)
		{
			Transform partsRoot = base.transform.Find("Parts");
			foreach (Transform child in partsRoot)
			{
				int x = Mathf.RoundToInt(child.transform.localPosition.x);
				int y = Mathf.RoundToInt(child.transform.localPosition.y);
				if (!this.parts.ContainsKey(new Vector2i(x, y)))
				{
					this.MountPart(child.gameObject, new Vector2i(x, y), PartBase.EulerToRot(child.eulerAngles.z));
				}
			}
			this.isStarted = true;
		}
	}

	private void Update()
	{
		if (this.core != null)
		{
			PartCore partCore = this.core.GetComponent<PartCore>();
			if (partCore.health > partCore.maxHealth)
			{
				partCore.health = partCore.maxHealth;
			}
			return;
		}
		Debug.Log("Error! Null core!");
	}

	/// <summary>
	/// Only Ship.local reads input here; any other ship keeps whatever movement and fire were last
	/// assigned to those public fields.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.isPlayer)
		{
			this.FixedUpdatePlayer();
		}
	}

	private void FixedUpdatePlayer()
	{
		bool left = Input.GetKey("a");
		bool right = Input.GetKey("d");
		bool up = Input.GetKey("w");
		bool down = Input.GetKey("s");
		this.movement = new Vector2(((!left) ? 0f : -1f) + ((!right) ? 0f : 1f), ((!down) ? 0f : -1f) + ((!up) ? 0f : 1f)) + Main.dPadInput + Main.dirButtonInput;
		// Inputs add, so w+d gives (1, 1) of length about 1.41; normalising makes it about (0.71,
		// 0.71) so combined input pushes no harder than one key.
		if (this.movement.magnitude > 1f)
		{
			this.movement.Normalize();
		}
		if (this.movement != Vector2.zero)
		{
			base.GetComponent<ThrusterAudioEffect>().StartAudio();
		}
		else
		{
			base.GetComponent<ThrusterAudioEffect>().StopAudio();
		}
		this.fire = (Input.GetKey("space") || Main.fireInput);
		if (this.movement != Vector2.zero)
		{
			SaveLoad.hasUsedInput = true;
		}
	}

	public Vector2 GetMovement()
	{
		return this.movement;
	}

	public bool GetFire()
	{
		return this.fire;
	}

	public bool TryMountPart(GameObject thisPart, Vector2i pos, int rot)
	{
		PartBase newPart = thisPart.GetComponent<PartBase>();
		bool[] joints = newPart.GetJoints();
		bool connected = false;
		// jointDir is the world direction of local joint i; the neighbour must have a joint
		// pointing back, at its local index jointDir + 2 − its rot. E.g. joint 3 at rot 1 points
		// in direction 0, so a rot-0 neighbour there needs joint 2.
		for (int i = 0; i < 4; i++)
		{
			int jointDir = Util.Mod(i + rot, 4);
			bool hasJoint = joints[i];
			Vector2i neighbourPos = pos + PartBase.jointPosiVectors[jointDir];
			if (hasJoint && this.parts.ContainsKey(neighbourPos))
			{
				PartBase neighbour = this.parts[neighbourPos];
				int neighbourJoint = Util.Mod(jointDir + 2 - neighbour.rot, 4);
				if (neighbour.GetJoints()[neighbourJoint])
				{
					connected = true;
					break;
				}
			}
		}
		// The cell itself is not checked; an occupied cell makes parts.Add in MountPart throw.
		if (!connected)
		{
			return false;
		}
		this.MountPart(thisPart, pos, rot);
		return true;
	}

	/// <summary>
	/// Depth-first flood fill through joints that match on both sides; touchedParts is both the
	/// visited set and the result. thisPos must be in parts or the indexer throws.
	/// </summary>
	private void GetConnectedParts(Vector2i thisPos, HashSet<Vector2i> touchedParts)
	{
		PartBase partBase = this.parts[thisPos];
		bool[] joints = partBase.GetJoints();
		int rot = partBase.rot;
		touchedParts.Add(thisPos);
		for (int i = 0; i < 4; i++)
		{
			int jointDir = i + rot;
			if (joints[i])
			{
				Vector2i neighbourPos = thisPos + PartBase.jointPosiVectors[Util.Mod(jointDir, 4)];
				if (this.parts.ContainsKey(neighbourPos) && !touchedParts.Contains(neighbourPos))
				{
					PartBase neighbour = this.parts[neighbourPos];
					int neighbourRot = neighbour.rot;
					if (neighbour.GetJoints()[Util.Mod(jointDir + 2 - neighbourRot, 4)])
					{
						this.GetConnectedParts(neighbourPos, touchedParts);
					}
				}
			}
		}
	}

	public PartBase MountPart(GameObject part, Vector2i pos, int rot)
	{
		rot = Util.Mod(rot, 4);
		bool isInstantiated = part.GetComponent<PartBase>().isInstantiated;
		PartBase partBase;
		// A part not yet in the scene is cloned and starts at tier 0 with full health; an existing
		// instance keeps its tier and health.
		if (!isInstantiated)
		{
			part = UnityEngine.Object.Instantiate<GameObject>(part, (Vector3)pos, Quaternion.identity);
			partBase = part.GetComponent<PartBase>();
			partBase.SetTier(0);
			partBase.health = partBase.maxHealth;
		}
		else
		{
			partBase = part.GetComponent<PartBase>();
		}
		Transform partsRoot = base.transform.Find("Parts");
		part.transform.SetParent(partsRoot);
		part.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
		part.transform.localEulerAngles = PartBase.RotToEuler(rot);
		Rigidbody2D rb = part.GetComponent<Rigidbody2D>();
		// The part's own body is removed at once so it moves with the ship's Rigidbody2D, whose
		// mass is recomputed below.
		if (rb != null)
		{
			UnityEngine.Object.DestroyImmediate(rb);
		}
		partBase.partPos = pos;
		partBase.rot = rot;
		this.parts.Add(pos, partBase);
		if (partBase is PartCore)
		{
			this.core = (PartCore)partBase;
		}
		if (partBase is PartThruster)
		{
			this.thrusters.Add((PartThruster)partBase);
		}
		if (partBase is PartBattery)
		{
			this.batteries.AddLast((PartBattery)partBase);
		}
		this.RecalculateMass();
		if (this.isPlayer)
		{
			this.RecalculateJoints();
		}
		part.layer = ((!this.isPlayer) ? Main.LAYER_RIG : Main.LAYER_PLAYER_RIG);
		// Parts on AI ships, and the player's part at (0, 0), cannot be dragged.
		if (!this.isPlayer || pos.Equals(Vector2i.zero))
		{
			Draggable draggable = part.GetComponent<Draggable>();
			if (draggable != null)
			{
				part.GetComponent<Draggable>().enabled = false;
			}
		}
		// Each part's full-block matrix depends on its eight neighbours, so the new part and every
		// occupied cell around it are refreshed.
		for (int i = -1; i <= 1; i++)
		{
			for (int j = -1; j <= 1; j++)
			{
				Vector2i nearPos = pos + new Vector2i(i, j);
				if (this.GetPart(nearPos) != null)
				{
					this.FixFullBlockMatrix(nearPos);
				}
			}
		}
		partBase.OnMount();
		// Tier-0 cores are skipped. The part becomes the best if reward × tier multiplier beats
		// the best's, or if the best is still the starting tier-0 core; e.g. reward 10 at
		// multiplier 2 scores 20 and beats 15.
		if (this.isPlayer && (!(partBase is PartCore) || partBase.GetTier().level != 0))
		{
			float cashReward = partBase.GetCashReward() * partBase.GetTier().multiplier;
			float bestCashReward = Ship.bestPartPrefab.GetTierCashReward(Tier.tiers[Ship.bestPartTier]);
			bestCashReward *= Tier.tiers[Ship.bestPartTier].multiplier;
			if (cashReward > bestCashReward || (Ship.bestPartPrefab is PartCore && Ship.bestPartTier == 0))
			{
				Ship.bestPartPrefab = partBase.GetPrefab().GetComponent<PartBase>();
				Ship.bestPartTier = partBase.GetTier().level;
			}
		}
		return partBase;
	}

	public void UnmountPart(GameObject part)
	{
		PartBase partBase = part.GetComponent<PartBase>();
		Vector2i partPos = partBase.partPos;
		Rigidbody2D shipRb = base.GetComponent<Rigidbody2D>();
		this.PartialUnmountPart(part, partPos, shipRb);
		HashSet<Vector2i> connectedPositions = new HashSet<Vector2i>();
		// The part must not be the core: once the core's cell is gone, this lookup would throw.
		this.GetConnectedParts(this.core.GetComponent<PartBase>().partPos, connectedPositions);
		// Loose parts are gathered first because PartialUnmountPart removes entries from parts,
		// which cannot change while it is enumerated.
		Dictionary<Vector2i, GameObject> detachedParts = new Dictionary<Vector2i, GameObject>();
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			if (!connectedPositions.Contains(keyValuePair.Key))
			{
				detachedParts.Add(keyValuePair.Key, keyValuePair.Value.gameObject);
			}
		}
		foreach (KeyValuePair<Vector2i, GameObject> detached in detachedParts)
		{
			this.PartialUnmountPart(detached.Value, detached.Key, shipRb);
		}
		this.RecalculateMass();
		if (this.isPlayer)
		{
			this.RecalculateJoints();
		}
		foreach (Vector2i pos in connectedPositions)
		{
			this.FixFullBlockMatrix(pos);
		}
		part.layer = Main.LAYER_RIG;
	}

	/// <summary>
	/// Reverses MountPart for one part: unparents it, re-enables dragging, runs OnUnmount and drops
	/// it from the ship's collections.
	/// </summary>
	private void PartialUnmountPart(GameObject part, Vector2i pos, Rigidbody2D rbShip)
	{
		PartBase partBase = part.GetComponent<PartBase>();
		part.transform.SetParent(null);
		Util.AddRigRigidbody2D(part);
		Draggable draggable = part.GetComponent<Draggable>();
		if (draggable != null)
		{
			part.GetComponent<Draggable>().enabled = true;
		}
		partBase.OnUnmount();
		this.RemovePartInternal(part);
	}

	public bool DestroyPart(GameObject part)
	{
		bool result = false;
		Rigidbody2D shipRb = base.GetComponent<Rigidbody2D>();
		// Losing the core ends the ship: the other parts are cut loose, iterating a copy since
		// unmounting edits parts, then OnDeath runs and the bounty becomes XP. Destroy is deferred
		// to the frame's end, so OnDeath still sees a live ship.
		if (part == this.core.gameObject)
		{
			Dictionary<Vector2i, PartBase> partsCopy = new Dictionary<Vector2i, PartBase>(this.parts);
			foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in partsCopy)
			{
				PartBase otherPart = keyValuePair.Value;
				GameObject otherObj = otherPart.gameObject;
				if (otherObj != part)
				{
					Vector2i otherPos = keyValuePair.Key;
					this.PartialUnmountPart(otherObj, otherPos, shipRb);
				}
			}
			UnityEngine.Object.Destroy(base.gameObject);
			this.OnDeath();
			result = true;
			RandomSpawner.GiveXP(this.bounty);
		}
		else
		{
			PartBase partBase = part.GetComponent<PartBase>();
			Vector2i partPos = partBase.partPos;
			UnityEngine.Object.Destroy(part);
			this.parts.Remove(partPos);
			HashSet<Vector2i> connectedPositions = new HashSet<Vector2i>();
			this.GetConnectedParts(this.core.partPos, connectedPositions);
			Dictionary<Vector2i, GameObject> detachedParts = new Dictionary<Vector2i, GameObject>();
			foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
			{
				if (!connectedPositions.Contains(keyValuePair.Key))
				{
					detachedParts.Add(keyValuePair.Key, keyValuePair.Value.gameObject);
				}
			}
			foreach (KeyValuePair<Vector2i, GameObject> detached in detachedParts)
			{
				this.PartialUnmountPart(detached.Value, detached.Key, shipRb);
			}
			this.RecalculateMass();
			if (this.isPlayer)
			{
				this.RecalculateJoints();
			}
		}
		// Drops the part from the thruster and battery sets; the result is true only when the core
		// was destroyed.
		this.RemovePartInternal(part);
		return result;
	}

	private bool NoBlockAt(int x, int y)
	{
		Vector2i key = new Vector2i(x, y);
		return !this.parts.ContainsKey(key) || this.parts[key].GetComponent<PartBlock>() == null;
	}

	private void FixFullBlockMatrix(Vector2i pos)
	{
		// Entry [dx + 1, dy + 1] is true when that neighbour is not a PartBlock, and the centre
		// stays false; a block directly above makes [1, 2] false. pos must hold a part.
		bool[,] fullBlockMatrix = new bool[3, 3];
		fullBlockMatrix[0, 0] = this.NoBlockAt(pos.x - 1, pos.y - 1);
		fullBlockMatrix[1, 0] = this.NoBlockAt(pos.x, pos.y - 1);
		fullBlockMatrix[2, 0] = this.NoBlockAt(pos.x + 1, pos.y - 1);
		fullBlockMatrix[0, 1] = this.NoBlockAt(pos.x - 1, pos.y);
		fullBlockMatrix[2, 1] = this.NoBlockAt(pos.x + 1, pos.y);
		fullBlockMatrix[0, 2] = this.NoBlockAt(pos.x - 1, pos.y + 1);
		fullBlockMatrix[1, 2] = this.NoBlockAt(pos.x, pos.y + 1);
		fullBlockMatrix[2, 2] = this.NoBlockAt(pos.x + 1, pos.y + 1);
		PartBase part = this.GetPart(pos);
		part.fullBlockMatrix = fullBlockMatrix;
		if (part.GetComponent<PartBlock>() != null)
		{
			part.GetComponent<PartBlock>().FixAirTrailsEnabled();
		}
	}

	public void RecalculateMass()
	{
		float totalMass = 0f;
		foreach (PartBase partBase in this.parts.Values)
		{
			totalMass += partBase.GetMass();
		}
		base.GetComponent<Rigidbody2D>().mass = totalMass;
	}

	/// <summary>
	/// Lists every joint facing an empty cell, placed 0.8 of jointPosVectors out from the part's
	/// local centre.
	/// </summary>
	public void RecalculateJoints()
	{
		this.joints.Clear();
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			Vector2i partPos = keyValuePair.Key;
			PartBase partBase = keyValuePair.Value;
			GameObject partObj = partBase.gameObject;
			int rot = partBase.rot;
			bool[] joints = partBase.GetJoints();
			for (int i = 0; i < 4; i++)
			{
				int jointDir = Util.Mod(i + rot, 4);
				bool hasJoint = joints[i];
				if (hasJoint && !this.parts.ContainsKey(partPos + PartBase.jointPosiVectors[jointDir]))
				{
					JointData joint = new JointData(partPos, jointDir, partObj.transform.localPosition + (Vector3)PartBase.jointPosVectors[jointDir] * 0.8f);
					this.joints.Add(joint, partBase);
				}
			}
		}
	}

	private void RemovePartInternal(GameObject part)
	{
		PartBase partBase = part.GetComponent<PartBase>();
		Vector2i partPos = partBase.partPos;
		// Removes the cell only if it still holds this very part, so a cell already cleared or
		// reused is left alone.
		if (this.parts.ContainsKey(partPos) && this.parts[partPos] == partBase)
		{
			this.parts.Remove(partPos);
		}
		if (partBase is PartThruster)
		{
			this.thrusters.Remove((PartThruster)partBase);
		}
		if (partBase is PartBattery)
		{
			this.batteries.Remove((PartBattery)partBase);
		}
	}

	public PartBase GetPart(Vector2i pos)
	{
		if (!this.parts.ContainsKey(pos))
		{
			return null;
		}
		return this.parts[pos];
	}

	public void OnDeath()
	{
		// An AI ship's death counts a kill and bursts coins worth its bounty; the player's clears
		// Ship.local, so no ship is isPlayer, and shows the death screen.
		if (!this.isPlayer)
		{
			Ship.kills++;
			Ship.killsTotal++;
			CoinController.CreateBurst(base.transform.position, this.bounty);
		}
		else
		{
			Ship.local = null;
			Main.instanceCode.deathScreen.OnDeath();
		}
	}

	public Vector2 GetBatteryChargeData()
	{
		float totalCharge = 0f;
		float totalMaxCharge = 0f;
		foreach (PartBattery partBattery in this.batteries)
		{
			totalCharge += partBattery.charge;
			totalMaxCharge += partBattery.maxCharge;
		}
		return new Vector2(totalCharge, totalMaxCharge);
	}

	public void SetBatteryCharge(float newCharge)
	{
		Vector2 batteryChargeData = this.GetBatteryChargeData();
		float totalCharge = batteryChargeData.x;
		float totalMaxCharge = batteryChargeData.y;
		// At or below zero every battery empties and is marked used; at or above capacity every
		// battery fills without being marked used.
		if (newCharge <= 0f)
		{
			foreach (PartBattery partBattery in this.batteries)
			{
				partBattery.charge = 0f;
				partBattery.lastUsed = Time.time;
			}
			return;
		}
		if (newCharge >= totalMaxCharge)
		{
			foreach (PartBattery partBattery in this.batteries)
			{
				partBattery.charge = partBattery.maxCharge;
			}
			return;
		}
		float chargeChange = newCharge - totalCharge;
		if (chargeChange == 0f)
		{
			return;
		}
		if (chargeChange > 0f)
		{
			// Gain is shared by free capacity: batteries at 2/10 and 8/10 receiving 5 get 4 and 1.
			// The free total is positive since newCharge lies between the current charge and
			// capacity.
			float totalFreeCapacity = 0f;
			foreach (PartBattery partBattery in this.batteries)
			{
				totalFreeCapacity += partBattery.maxCharge - partBattery.charge;
			}
			foreach (PartBattery partBattery in this.batteries)
			{
				float freeCapacity = partBattery.maxCharge - partBattery.charge;
				partBattery.charge += chargeChange * (freeCapacity / totalFreeCapacity);
			}
		}
		else
		{
			// Loss is shared by stored charge: 6 and 2 losing 4 lose 3 and 1. The stored total
			// exceeds newCharge, which is above zero, so it is positive.
			float totalStoredCharge = 0f;
			foreach (PartBattery partBattery in this.batteries)
			{
				totalStoredCharge += partBattery.charge;
			}
			foreach (PartBattery partBattery in this.batteries)
			{
				float charge = partBattery.charge;
				partBattery.charge += chargeChange * (charge / totalStoredCharge);
				partBattery.lastUsed = Time.time;
			}
		}
	}

	public void StressBattery()
	{
		foreach (PartBattery partBattery in this.batteries)
		{
			partBattery.lastUsed = Time.time;
		}
	}

	public float GetHealthFraction()
	{
		if (this.core != null)
		{
			PartBase corePart = this.core.GetComponent<PartBase>();
			return (float)corePart.health / corePart.maxHealth;
		}
		return 0f;
	}

	public void CalculateBounty()
	{
		this.bounty = 0;
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			this.bounty += keyValuePair.Value.GetCashReward();
		}
	}
}
