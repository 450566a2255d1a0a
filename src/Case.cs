/*
 * A spinning collectible case in the world. Each frame its inner and outer rings turn in opposite
 * directions at a speed that decays under friction and quadratic drag. It also scrolls two
 * question-mark textures and asks Guide for a touch when the local ship is within 5 units. A hit
 * sets the spin to maximum and may emit sparks, and a click hands the case to CaseUI.instance,
 * which assigns the prize and later calls Convert. Initialize must run before GenerateItem, which
 * reads the static tables it builds.
 */
using UnityEngine;

public class Case : MonoBehaviour {

	private const float minSpeed = 15f;
	private const float maxSpeed = 1000f;
	private const float spinFriction = 100f;
	private const float spinDrag = 0.01f;

	public GameObject inner;
	public GameObject outer;

	public GameObject questionMark1;
	public GameObject questionMark2;
	public GameObject sparks;

	public int respins = 1;

	private float speed;
	private float lastGuide;


	public bool claimed = false;
	public Item prize;

	void Start() {
		// Starting 1000 seconds in the past lets the first TryAddGuide pass its 3-second cooldown
		// at once.
		lastGuide = Time.time - 1000f;
	}

	void Update() {
		// Friction removes a flat 100 per second and drag removes speed² × 0.01 per second. At the
		// maximum of 1000, drag alone is 10000 per second, so a hit decays fast at first and then
		// slowly.
		this.speed -= Case.spinFriction * Time.deltaTime;
		this.speed -= this.speed * this.speed * Case.spinDrag * Time.deltaTime;
		// The floor of 15 keeps the rings turning even when idle.
		this.speed = Mathf.Clamp(this.speed, Case.minSpeed, Case.maxSpeed);

		Case.IncRot(this.inner, this.speed * Time.deltaTime);
		Case.IncRot(this.outer, -this.speed * Time.deltaTime);

		Material mark1Material = this.questionMark1.GetComponent<Renderer>().material;
		Material mark2Material = this.questionMark2.GetComponent<Renderer>().material;
		// The two masks scroll at different rates and in opposite directions, so the marks drift
		// independently.
		mark1Material.SetTextureOffset("_Alpha", new Vector2(Time.time * 5f, 0f));
		mark2Material.SetTextureOffset("_Alpha", new Vector2(Time.time * -3f - 2f, 0f));

		if (Ship.local != null && Vector2.Distance(Ship.local.transform.position, this.transform.position) < 5f) {
			this.TryAddGuide();
		}
	}

	private void TryAddGuide() {
		// The 3-second cooldown applies to both proximity and hits, because both go through this
		// method.
		if (Time.time - this.lastGuide > 3f) {
			Guide.AddTouch(1, () => this.transform.position);
			this.lastGuide = Time.time;
		}
	}

	private static void IncRot(GameObject target, float deltaDegrees) {
		Vector3 angles = target.transform.localEulerAngles;
		angles.z += deltaDegrees;
		target.transform.localEulerAngles = angles;
	}
		
	public void OnClick() {
		// Clicks are ignored while time is stopped.
		if (Time.timeScale <= 0f) {
			return;
		}
		this.Open();
	}

	public void OnHit() {
		// Lerp(15, 1000, 0.1) = 113.5, so sparks appear only if the case is still spinning well
		// above idle, such as when it is hit again shortly after a previous hit.
		if (this.speed > Mathf.Lerp(Case.minSpeed, Case.maxSpeed, 0.1f)) {
			for (int i = 0; i < 10; i++) {
				Vector2 normalized = Random.insideUnitCircle.normalized;
				this.sparks.transform.localPosition = normalized * 1.3f;
				Vector3 eulerAngles = this.sparks.transform.eulerAngles;
				// The spark's rotation faces back toward the centre (+180°) and is then turned a
				// further random 10–50°. It is placed on a radius of 1.3.
				eulerAngles.z = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg + 180f + Random.Range(10f, 50f);
				this.sparks.transform.eulerAngles = eulerAngles;
				this.sparks.GetComponent<ParticleSystem>().Emit(1);
			}
		}
		this.speed = Case.maxSpeed;
		this.TryAddGuide();
	}

	public void Open() {
		CaseUI.instance.Open(this);
	}

	/// <summary>
	/// The case is marked claimed before awarding. A part prize spawns as a lone part at
	/// Tier.tiers[tierLevel] with an explosion and shockwave, and a cash prize adds to
	/// CoinController.cash. Other Item kinds award nothing, and the case object is destroyed in
	/// every case.
	/// </summary>
	public void Convert() {
		this.claimed = true;
		if (this.prize is ItemPart) {
			ItemPart itemPart = (ItemPart) this.prize;
			Explosion.GenerateExplosion(this.transform.position, 1f, Color.white, new Color(1f, 0f, 0.5f), 1f, 1f, true);
			Shockwave.CreateShockwave(this.transform.position, 0.8f);
			PartBase.SpawnLonePart(itemPart.partPrefab, this.transform.position, Tier.tiers[itemPart.tierLevel], null);
		} else if (this.prize is ItemCash) {
			ItemCash itemCash = (ItemCash) this.prize;
			CoinController.cash += itemCash.cash;
			CoinController.OnCoinAbsorbed();
			Audio.Play(Audio.clipCoin, false, 1f, 1f, false);
		}
		Object.Destroy(base.gameObject);
	}

	private static Item[] prePremiumDrops;
	private static Item[] allDrops;
	private static Item[] allItems;
	public static void Initialize() {
		// Builds three pools and concatenates them. allDrops is the 9 pre-premium items followed
		// by the 5 premium ones (14 in total). allItems is allDrops followed by the 9 spinner-only
		// items (23 in total).
		Case.prePremiumDrops = new Item[] { 
			ItemPart.NewBlock(4), 
			ItemPart.NewTurret(4),
			ItemPart.NewThruster(4),
			ItemPart.NewShield(4),
			ItemPart.NewBattery(4),
			ItemPart.NewRailgun(4),
			new ItemCash(100), 
			new ItemCash(125),
			new ItemCash(150)
		};
		Item[] premiumDrops = new Item[] { 
			ItemPart.NewTurret(3),
			ItemPart.NewShield(3),
			ItemPart.NewBattery(3),
			ItemPart.NewRailgun(3),
			ItemPart.NewShotgun(3)
		};
		Item[] spinnerOnlyItems = new Item[] { 
			ItemPart.NewBlock(3), 
			ItemPart.NewTurret(2),
			ItemPart.NewThruster(3),
			ItemPart.NewShield(2),
			ItemPart.NewBattery(2),
			ItemPart.NewRailgun(2),
			ItemPart.NewShotgun(2),
			new ItemCash(50), 
			new ItemCash(75)
		};
		Case.allDrops = new Item[Case.prePremiumDrops.Length + premiumDrops.Length];
		System.Array.Copy(Case.prePremiumDrops, 0, Case.allDrops, 0, Case.prePremiumDrops.Length);
		System.Array.Copy(premiumDrops, 0, Case.allDrops, Case.prePremiumDrops.Length, premiumDrops.Length);
		Case.allItems = new Item[Case.allDrops.Length + spinnerOnlyItems.Length];
		System.Array.Copy(Case.allDrops, 0, Case.allItems, 0, Case.allDrops.Length);
		System.Array.Copy(spinnerOnlyItems, 0, Case.allItems, Case.allDrops.Length, spinnerOnlyItems.Length);
	}

	/// <summary>
	/// Prizes come from prePremiumDrops until premium is bought, and from allDrops after that.
	/// Non-prize requests (reel filler) use allItems, so the reel can show items that are never
	/// awarded.
	/// </summary>
	public static Item GenerateItem(bool isPrize) {
		bool flag = !InAppPurchases.hasBoughtPremium;
		Item[] from;
		if (isPrize) {
			from = ((!flag) ? Case.allDrops : Case.prePremiumDrops);
		} else {
			from = Case.allItems;
		}
		return Util.PickRandomly<Item>(from);
	}
}
