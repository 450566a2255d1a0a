using UnityEngine;
using System.Collections.Generic;
using System;

public class PartBase : MonoBehaviour {

	public const float LONE_MASS_MULTIPLIER = 1f;

	protected Tier tier = Tier.tiers[0];

	public int health = 100;

	public Vector2i partPos = Vector2i.zero;
	public int rot = 0;
	private float lastDamagedTime = -Mathf.Infinity;
	public bool[,] fullBlockMatrix = new bool[3, 3];
	private Dictionary<SpriteRenderer, Color> spriteColors = new Dictionary<SpriteRenderer, Color>();
	private float colorBuffTime = -Mathf.Infinity;
	private const float COLOR_BUFF_FADEIN = .1f;
	private const float COLOR_BUFF_FADEOUT = 1.4f;
	private Color colorBuff; // rgb = color, a = opacity
	private Color colorBuffFadeFrom;
	public static Dictionary<string, GameObject> prefabsByCodeName; // key is shortened 2-3 letter string
	public static Dictionary<GameObject, string> codeNamesByPrefab;
	public const int RIGHT = 0, UP = 1, LEFT = 2, DOWN = 3;
	public static readonly Vector2[] jointPosVectors;
	public static readonly Vector2i[] jointPosiVectors;
	private Color colorThisFrame;
	public bool isInstantiated = false;
	private bool isStarted;
	public bool isHidden;

	public static void Initialize() {
		Dictionary<string, GameObject> prefabsCopy = new Dictionary<string, GameObject>() {
			{"bl", ResourceLoader.prefabPartBlock},
			{"co", ResourceLoader.prefabPartCore},
			{"th", ResourceLoader.prefabPartThruster},
			{"tu", ResourceLoader.prefabPartTurret},
			{"ba", ResourceLoader.prefabPartBattery},
			{"sh", ResourceLoader.prefabPartShield},
			{"sg", ResourceLoader.prefabPartShotgun},
			{"rg", ResourceLoader.prefabPartRailgun}
		};
		prefabsByCodeName = prefabsCopy;
		codeNamesByPrefab = new Dictionary<GameObject, string>();
		foreach(KeyValuePair<string, GameObject> pair in prefabsByCodeName) {
			string codeName = pair.Key;
			GameObject prefab = pair.Value;
			codeNamesByPrefab.Add(prefab, codeName);
		}
	}

	static PartBase() {
		jointPosVectors = new Vector2[] {new Vector2(.5f, 0), new Vector2(0, .5f), new Vector2(-.5f, 0), new Vector2(0, -.5f)};
		jointPosiVectors = new Vector2i[] {new Vector2i(1, 0), new Vector2i(0, 1), new Vector2i(-1, 0), new Vector2i(0, -1)};
		Dictionary<Type, int> cashRewardsCopy = new Dictionary<Type, int>() {
			{typeof(PartCore), 6},
			{typeof(PartBlock), 4},
			{typeof(PartThruster), 4},
			{typeof(PartTurret), 3},
			{typeof(PartBattery), 4},
			{typeof(PartShield), 4},
			{typeof(PartRailgun), 5},
			{typeof(PartShotgun), 4}
		};
		destructionCashRewards = cashRewardsCopy;
	}

	public virtual bool[] GetJoints() {throw new UnityException();}
	public virtual float GetMass() {throw new UnityException();}
	public virtual bool GetRequiresBattery() {throw new UnityException();}
	public virtual string GetDisplayName() {throw new UnityException();}
	public virtual string GetDescription() {throw new UnityException();}
	public string GetCodeName() {
		return codeNamesByPrefab[GetPrefab()];
	}
	public virtual GameObject GetPrefab() {throw new UnityException();}
	public virtual bool GetIsFullBlock() {throw new UnityException();}
	public virtual int GetFireAudioClip(bool hit) {
		if (hit) return Audio.clipShotHit; else return Audio.clipShotMiss;
	}
	public virtual Channel GetFireChannel() {
		return GetShipCode().channelFire;
	}
	public virtual GameObject GetIconPrefab() {throw new UnityException();}
	public virtual int GetCashReward() {
		if (destructionCashRewards.ContainsKey(this.GetType())) return destructionCashRewards[this.GetType()];
		else return 0;
	}

	protected static Dictionary<Type, int> destructionCashRewards; // gives the reward gained from shooting off this part - code is in GetCashReward

	public int maxHealth { // gets the max health based on the part's tier
		get { return Mathf.RoundToInt(100 * tier.multiplier); }
	}
	public float healthFraction { // what fraction of max health the part's health is
		get { return (float) health / maxHealth; }
	}

	public void Start() {
		if (isStarted) return;
		isInstantiated = true;
		isStarted = true;
		colorThisFrame = tier.color;
		foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
			if (spriteRenderer.GetComponent<Forcefield>() == null) spriteColors.Add(spriteRenderer, spriteRenderer.color);
		}
		CustomStart();
	}

	protected virtual void CustomStart() {}

	private void Update() {
		foreach (KeyValuePair<SpriteRenderer, Color> pair in spriteColors) {
			SpriteRenderer renderer = pair.Key;
			Color col = colorThisFrame * pair.Value;
			renderer.color = col;
		}
		CustomUpdate();
	}

	protected virtual void CustomUpdate() {}

	private void LateUpdate() {
		if (isHidden) colorThisFrame = Color.clear;
		else colorThisFrame = Util.GenerateEntityColor(ColorSolid(), healthFraction, lastDamagedTime);
		CustomLateUpdate();
	}

	protected virtual void CustomLateUpdate() {}

	private void FixedUpdate() {
		CustomFixedUpdate();
	}

	protected virtual void CustomFixedUpdate() {}

	public Rigidbody2D GetRigidBody() {
		Rigidbody2D rb = GetComponentInParent<Rigidbody2D>();
		if (rb == null) rb = GetComponent<Rigidbody2D>();
		if (rb == null) return null;
		return rb;
	}
	public GameObject GetShip() {
		Transform ourRoot = transform.root;
		if (ourRoot.GetComponent<Ship>() != null) return ourRoot.gameObject; else return null;
	}
	public Ship GetShipCode() {
		GameObject ourShip = GetShip();
		if (ourShip != null) return ourShip.GetComponent<Ship>(); else return null;
	}
	public bool GetIsLone() {
		return transform.parent == null;
	}

	/// <summary>
	/// Takes damage, and optionally destroys itself and creates an explosion.
	/// </summary>
	/// <param name="dmg">Damage amount.</param>
	public bool Damage(int dmg, RaycastHit2D hit, Vector2 dir, Ship attacker) {
		// A part already broken this frame is gone at its end; a second hit breaks nothing.
		if (health <= 0) return false;
		float reactPower = -1;
		Ship ship = GetShipCode();
		if (ship != null) {
			if (ship.isPlayer) reactPower = Mathf.Max(reactPower, .1f);
			else if (attacker != null) {
				AI ai = ship.GetComponent<AI>();
				ai.TryLockOnTarget(attacker.gameObject);
			}
		}
		if (!OnDamaged(dmg, hit, dir)) return false;
		health -= dmg;
		if (health <= 0 && gameObject != null) {
			health = 0;
			if (ship != null) {
				ship.DestroyPart(gameObject);
				reactPower = Mathf.Max(reactPower, .3f);
			}
			else {
				Destroy(gameObject);
				reactPower = Mathf.Max(reactPower, .3f);
			}
			Explosion.GeneratePartExplosion(gameObject);
		}
		else {
			lastDamagedTime = Time.time;
		}
		if (reactPower > 0) {
			Vector2 pos = (ship != null && ship.isPlayer) ? (Vector2) Camera.main.transform.position : (Vector2) transform.position;
			Shockwave.CreateShockwave(pos, reactPower);
		}
		return true;
	}

	public virtual bool OnDamaged(float dmg, RaycastHit2D hit, Vector2 dir) {return true;}

	/// <summary>
	/// Toggles a thruster's rendering.
	/// </summary>
	public static void HandleThruster(GameObject thruster, bool enabled) {
		if (thruster == null) return;
		ParticleSystem ps = thruster.GetComponent<ParticleSystem>();
		if (ps.isPlaying == enabled) return;
		if (enabled) ps.Play(); else ps.Stop();
	}

	public virtual void SetTier(Tier tier) {
		float oldMaxHealth = maxHealth;
		this.tier = tier;
		health = Mathf.RoundToInt(health * maxHealth / oldMaxHealth);
		foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) {
			Util.SetParticleSystemColor(child, tier.color);
		}
	}
	public void SetTier(int tierID) {
		SetTier(Tier.tiers[tierID]);
	}
	public Tier GetTier() {
		return tier;
	}

	public int GetTierMaxHealth(Tier tier) {
		Tier oldTier = this.tier;
		this.tier = tier;
		int hp = this.maxHealth;
		this.tier = oldTier;
		return hp;
	}

	public Measure GetMaxHealthMeasure(Tier tier) {
		return new Measure(Measure.Type.Health, GetTierMaxHealth(tier), GetTierMaxHealth(Tier.Max));
	}

	public virtual List<Measure> GetOtherMeasures(Tier tier) {
		return new List<Measure>();
	}

	public int GetTierCashReward(Tier tier) {
		Tier oldTier = this.tier;
		this.tier = tier;
		int cash = GetCashReward();
		this.tier = oldTier;
		return cash;
	}

	public void AddColorBuff(Color color) {
		colorBuffFadeFrom = ColorSolid();
		colorBuff = color;
		colorBuffTime = Time.time;
	}

	public Color ColorTier() { // gets the tier color
		return tier.color;
	}
	public Color ColorSolid() { // returns the tier color, plus any current buffs
		float duration = Time.time - colorBuffTime;
		if (duration < COLOR_BUFF_FADEIN) {
            return Color.Lerp(colorBuffFadeFrom, colorBuff, duration / COLOR_BUFF_FADEIN);
		} else if (duration < COLOR_BUFF_FADEIN + COLOR_BUFF_FADEOUT) {
            float factor = (duration - COLOR_BUFF_FADEIN) / COLOR_BUFF_FADEOUT;
            return Color.Lerp(colorBuff, ColorTier(), factor);
		} else {
            return ColorTier();
		}
	}

	public Color ColorFlicker() { // returns the tier color, plus any current buffs, with 'damaged' effect
		return colorThisFrame;
	}

	public virtual void OnBeginDrag() { // called when the part in the UI is touched

	}

	public virtual void OnEndDrag() { // called when the part in the UI is released

	}

	public virtual void OnMount() { // called when the part is added to the ship
		if (!(this is PartCore) && GetShipCode() == Ship.local)
			SaveLoad.numPartsConnectedThisGame++;
	}

	public virtual void OnUnmount() { // called when the part is removed from the ship

	}

	public virtual void SerializeSpecificData(WriterWrapper writer) { // called in order to store extra data for saving/cloning

	}

	public virtual void DeserializeSpecificData(ReaderWrapper reader) { // called in order to load extra data for saving/cloning

	}

	/// <summary>
	/// Changes a part's z euler angle to a new rotation value.
	/// </summary>
	/// <param name="z">Z euler angle.</param>
	public static int EulerToRot(float z) {
		int quarterTurns = Mathf.RoundToInt(z / 90);
		return Util.Mod(quarterTurns, 4);
	}

	/// <summary>
	/// Gets a part's desired z euler angle based on its rotation.
	/// </summary>
	/// <param name="rot">Rotation value.</param>
	public static Vector3 RotToEuler(int rot) {
		return new Vector3(0, 0, rot * 90);
	}

	/// <summary>
	/// Spawns a part that doesn't belong to a ship.
	/// </summary>
	/// <param name="prefab">Part prefab.</param>
	/// <param name="pos">World position.</param>
	/// <param name="tier">Desired tier (null for tier 1).</param>
	/// <param name="rotation">Euler rotation (null for unrotated).</param>
	public static PartBase SpawnLonePart(GameObject prefab, Vector2 pos, Tier tier = null, Quaternion? rotation = null) {
		tier = tier ?? Tier.tiers[0];
		rotation = rotation ?? Quaternion.identity;
		GameObject partObj = Instantiate(prefab, pos, rotation.Value);
		PartBase part = partObj.GetComponent<PartBase>();
		if (part is PartThruster || part is PartTurret) {
			part.transform.position += part.transform.up * .3f;
		}
		part.SetTier(tier);
		Util.AddRigRigidbody2D(partObj);
		return part;
	}

	/// <summary>
	/// Takes a world position and directional force and clamps the force so the thruster doesn't make the ship go faster than its max speed.
	/// </summary>
	/// <param name="rb">Rigidbody to add force on.</param>
	/// <param name="worldPos">World position to apply force at.</param>
	/// <param name="thrustIn">Input force.</param>
	protected static void HandleThrusterPhysics(Rigidbody2D rb, Vector2 worldPos, Vector2 thrustIn) {
		float mag = thrustIn.magnitude * .3f;
		Vector2 pointVel = rb.GetPointVelocity(worldPos);
		float velComp = Vector2.Dot(pointVel, thrustIn.normalized);
		float thrustScale = Mathf.Clamp(mag - velComp, 0, mag) / mag;
		rb.AddForceAtPosition(thrustIn * thrustScale, worldPos);
	}
}
