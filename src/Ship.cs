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
		if (!this.isStarted)
		{
			Transform transform = base.transform.Find("Parts");
			foreach (Transform transform2 in transform)
			{
				int num = Mathf.RoundToInt(transform2.transform.localPosition.x);
				int num2 = Mathf.RoundToInt(transform2.transform.localPosition.y);
				if (!this.parts.ContainsKey(new Vector2i(num, num2)))
				{
					this.MountPart(transform2.gameObject, new Vector2i(num, num2), PartBase.EulerToRot(transform2.eulerAngles.z));
				}
			}
			this.isStarted = true;
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		if (this.core != null)
		{
			PartCore component = this.core.GetComponent<PartCore>();
			if (component.health > component.maxHealth)
			{
				component.health = component.maxHealth;
			}
			return;
		}
		Debug.Log("Error! Null core!");
	}

	private void FixedUpdate()
	{
		if (this.isPlayer)
		{
			this.FixedUpdatePlayer();
		}
	}

	private void FixedUpdatePlayer()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		bool key = Input.GetKey("a");
		bool key2 = Input.GetKey("d");
		bool key3 = Input.GetKey("w");
		bool key4 = Input.GetKey("s");
		this.movement = new Vector2(((!key) ? 0f : -1f) + ((!key2) ? 0f : 1f), ((!key4) ? 0f : -1f) + ((!key3) ? 0f : 1f)) + Main.dPadInput + Main.dirButtonInput;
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
			SaveLoad.flagHasUsedInput = true;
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
		PartBase component = thisPart.GetComponent<PartBase>();
		bool[] joints = component.GetJoints();
		bool flag = false;
		for (int i = 0; i < 4; i++)
		{
			int num = Util.Mod(i + rot, 4);
			bool flag2 = joints[i];
			Vector2i b = pos + PartBase.jointPosiVectors[num];
			if (flag2 && this.parts.ContainsKey(b))
			{
				PartBase partBase = this.parts[b];
				GameObject gameObject = partBase.gameObject;
				int num2 = Util.Mod(num + 2 - partBase.rot, 4);
				if (partBase.GetJoints()[num2])
				{
					flag = true;
					break;
				}
			}
		}
		if (!flag)
		{
			return false;
		}
		this.MountPart(thisPart, pos, rot);
		return true;
	}

	private void GetConnectedParts(Vector2i thisPos, HashSet<Vector2i> touchedParts)
	{
		PartBase partBase = this.parts[thisPos];
		GameObject gameObject = partBase.gameObject;
		bool[] joints = partBase.GetJoints();
		int rot = partBase.rot;
		touchedParts.Add(thisPos);
		for (int i = 0; i < 4; i++)
		{
			int num = i + rot;
			if (joints[i])
			{
				Vector2i v = thisPos + PartBase.jointPosiVectors[Util.Mod(num, 4)];
				if (this.parts.ContainsKey(v) && !touchedParts.Contains(v))
				{
					PartBase partBase2 = this.parts[v];
					GameObject gameObject2 = partBase2.gameObject;
					int rot2 = partBase2.rot;
					if (partBase2.GetJoints()[Util.Mod(num + 2 - rot2, 4)])
					{
						this.GetConnectedParts(v, touchedParts);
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
		Transform transform = base.transform.Find("Parts");
		part.transform.SetParent(transform);
		part.transform.localPosition = new Vector3((float)pos.x, (float)pos.y, 0f);
		part.transform.localEulerAngles = PartBase.RotToEuler(rot);
		Rigidbody2D component = part.GetComponent<Rigidbody2D>();
		if (component != null)
		{
			UnityEngine.Object.DestroyImmediate(component);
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
		part.layer = ((!this.isPlayer) ? 8 : 11);
		if (!this.isPlayer || pos.Equals(Vector2i.zero))
		{
			Draggable component2 = part.GetComponent<Draggable>();
			if (component2 != null)
			{
				part.GetComponent<Draggable>().enabled = false;
			}
		}
		for (int i = -1; i <= 1; i++)
		{
			for (int j = -1; j <= 1; j++)
			{
				Vector2i pos2 = pos + new Vector2i(i, j);
				if (this.GetPart(pos2) != null)
				{
					this.FixFullBlockMatrix(pos2);
				}
			}
		}
		partBase.OnMount();
		if (this.isPlayer && (!(partBase is PartCore) || partBase.GetTier().level != 0))
		{
			float cashReward = (float)partBase.GetCashReward() * partBase.GetTier().multiplier;
			float tierGetCashReward = (float)Ship.bestPartPrefab.GetTierGetCashReward(Tier.tiers[Ship.bestPartTier]);
			tierGetCashReward *= Tier.tiers[Ship.bestPartTier].multiplier;
			if (cashReward > tierGetCashReward || (Ship.bestPartPrefab is PartCore && Ship.bestPartTier == 0))
			{
				Ship.bestPartPrefab = partBase.GetPrefab().GetComponent<PartBase>();
				Ship.bestPartTier = partBase.GetTier().level;
			}
		}
		return partBase;
	}

	public void UnmountPart(GameObject part)
	{
		PartBase component = part.GetComponent<PartBase>();
		Vector2i partPos = component.partPos;
		Rigidbody2D component2 = base.GetComponent<Rigidbody2D>();
		this.PartialUnmountPart(part, partPos, component2);
		HashSet<Vector2i> hashSet = new HashSet<Vector2i>();
		this.GetConnectedParts(this.core.GetComponent<PartBase>().partPos, hashSet);
		Dictionary<Vector2i, GameObject> dictionary = new Dictionary<Vector2i, GameObject>();
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			if (!hashSet.Contains(keyValuePair.Key))
			{
				dictionary.Add(keyValuePair.Key, keyValuePair.Value.gameObject);
			}
		}
		foreach (KeyValuePair<Vector2i, GameObject> keyValuePair2 in dictionary)
		{
			this.PartialUnmountPart(keyValuePair2.Value, keyValuePair2.Key, component2);
		}
		this.RecalculateMass();
		if (this.isPlayer)
		{
			this.RecalculateJoints();
		}
		foreach (Vector2i pos in hashSet)
		{
			this.FixFullBlockMatrix(pos);
		}
		part.layer = 8;
	}

	private void PartialUnmountPart(GameObject part, Vector2i pos, Rigidbody2D rbShip)
	{
		PartBase component = part.GetComponent<PartBase>();
		part.transform.SetParent(null);
		Util.AddRigRigidbody2D(part);
		Draggable component2 = part.GetComponent<Draggable>();
		if (component2 != null)
		{
			part.GetComponent<Draggable>().enabled = true;
		}
		component.OnUnmount();
		this.RemovePartInternal(part);
	}

	public bool DestroyPart(GameObject part)
	{
		bool result = false;
		Rigidbody2D component = base.GetComponent<Rigidbody2D>();
		if (part == this.core.gameObject)
		{
			Dictionary<Vector2i, PartBase> dictionary = new Dictionary<Vector2i, PartBase>(this.parts);
			foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in dictionary)
			{
				PartBase value = keyValuePair.Value;
				GameObject gameObject = value.gameObject;
				if (gameObject != part)
				{
					Vector2i key = keyValuePair.Key;
					this.PartialUnmountPart(gameObject, key, component);
				}
			}
			UnityEngine.Object.Destroy(base.gameObject);
			this.OnDeath();
			result = true;
			RandomSpawner.GiveXP(this.bounty);
		}
		else
		{
			PartBase component2 = part.GetComponent<PartBase>();
			Vector2i partPos = component2.partPos;
			UnityEngine.Object.Destroy(part);
			this.parts.Remove(partPos);
			HashSet<Vector2i> hashSet = new HashSet<Vector2i>();
			this.GetConnectedParts(this.core.partPos, hashSet);
			Dictionary<Vector2i, GameObject> dictionary2 = new Dictionary<Vector2i, GameObject>();
			foreach (KeyValuePair<Vector2i, PartBase> keyValuePair2 in this.parts)
			{
				if (!hashSet.Contains(keyValuePair2.Key))
				{
					dictionary2.Add(keyValuePair2.Key, keyValuePair2.Value.gameObject);
				}
			}
			foreach (KeyValuePair<Vector2i, GameObject> keyValuePair3 in dictionary2)
			{
				this.PartialUnmountPart(keyValuePair3.Value, keyValuePair3.Key, component);
			}
			this.RecalculateMass();
			if (this.isPlayer)
			{
				this.RecalculateJoints();
			}
		}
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
		float num = 0f;
		foreach (PartBase partBase in this.parts.Values)
		{
			num += partBase.GetMass();
		}
		base.GetComponent<Rigidbody2D>().mass = num;
	}

	public void RecalculateJoints()
	{
		this.joints.Clear();
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			Vector2i key = keyValuePair.Key;
			PartBase value = keyValuePair.Value;
			GameObject gameObject = value.gameObject;
			int rot = value.rot;
			bool[] joints = value.GetJoints();
			for (int i = 0; i < 4; i++)
			{
				int num = Util.Mod(i + rot, 4);
				bool flag = joints[i];
				if (flag && !this.parts.ContainsKey(key + PartBase.jointPosiVectors[num]))
				{
					JointData key2 = new JointData(key, num, gameObject.transform.localPosition + (Vector3)PartBase.jointPosVectors[num] * 0.8f);
					this.joints.Add(key2, value);
				}
			}
		}
	}

	private void RemovePartInternal(GameObject part)
	{
		PartBase component = part.GetComponent<PartBase>();
		Vector2i partPos = component.partPos;
		if (this.parts.ContainsKey(partPos) && this.parts[partPos] == component)
		{
			this.parts.Remove(partPos);
		}
		if (component is PartThruster)
		{
			this.thrusters.Remove((PartThruster)component);
		}
		if (component is PartBattery)
		{
			this.batteries.Remove((PartBattery)component);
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
		float num = 0f;
		float num2 = 0f;
		foreach (PartBattery partBattery in this.batteries)
		{
			GameObject gameObject = partBattery.gameObject;
			num += partBattery.charge;
			num2 += partBattery.maxCharge;
		}
		return new Vector2(num, num2);
	}

	public void SetBatteryCharge(float newCharge)
	{
		Vector2 batteryChargeData = this.GetBatteryChargeData();
		float x = batteryChargeData.x;
		float y = batteryChargeData.y;
		if (newCharge <= 0f)
		{
			foreach (PartBattery partBattery in this.batteries)
			{
				partBattery.charge = 0f;
				partBattery.lastUsed = Time.time;
			}
			return;
		}
		if (newCharge >= y)
		{
			foreach (PartBattery partBattery2 in this.batteries)
			{
				partBattery2.charge = partBattery2.maxCharge;
			}
			return;
		}
		float num = newCharge - x;
		if (num == 0f)
		{
			return;
		}
		if (num > 0f)
		{
			float num2 = 0f;
			foreach (PartBattery partBattery3 in this.batteries)
			{
				num2 += partBattery3.maxCharge - partBattery3.charge;
			}
			foreach (PartBattery partBattery4 in this.batteries)
			{
				float num3 = partBattery4.maxCharge - partBattery4.charge;
				partBattery4.charge += num * (num3 / num2);
			}
		}
		else
		{
			float num4 = 0f;
			foreach (PartBattery partBattery5 in this.batteries)
			{
				num4 += partBattery5.charge;
			}
			foreach (PartBattery partBattery6 in this.batteries)
			{
				float charge = partBattery6.charge;
				partBattery6.charge += num * (charge / num4);
				partBattery6.lastUsed = Time.time;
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
			PartBase component = this.core.GetComponent<PartBase>();
			return (float)component.health / (float)component.maxHealth;
		}
		return 0f;
	}

	public void CalculateBounty()
	{
		this.bounty = 0;
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in this.parts)
		{
			this.bounty += (int)keyValuePair.Value.GetCashReward();
		}
	}
}
