/*
 * Drives the shop's detail pane and the buying sequence. SelectItem fills the name, tier, stat
 * bars, notes and price from the chosen panel's part prefab and tier. It remembers both, so Buy
 * and the next UnselectItem act on them. Buy checks cash, premium access and spawn room, spawns
 * the part and takes the cost. It then uses Util.DelayedAction to schedule a wallet count-down, a
 * camera peek and a reveal effect, and blocks touch until the last step. Awake publishes the
 * component as the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayUpdator : MonoBehaviour {
	public RectTransform detailsContainer;
	public Text textName;
	public Text textTier;
	public Text textDescription;
	public MeasureUI healthMeasureUI;
	public Text textNotes;
	public Text textCost;
	public Text textWallet;
	public Image buttonBuy;
	
	public ShopPanel currentPanel;
	public Tier currentTier;
	public OverlayOverride overlayOverride;
	public UIShockwaveController shockwaveController;
	public GameObject notificationBackground;
	public GameObject notificationNoRoom, notificationPremiumOnly;

	static Channel channelWalletDec = new Channel();

	public static DisplayUpdator instance;

	/// <summary>
	/// Holds the clones made for stats other than health; they are destroyed and rebuilt on each
	/// selection.
	/// </summary>
	MeasureUI[] otherMeasureUIs = new MeasureUI[0];
	
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	public void SelectItem(ShopPanel panel, Tier tier) {
		// Removes the pulse from the previous selection; on the first call both fields are null
		// and UnselectItem returns.
		UnselectItem(currentPanel, currentTier);
		
		GameObject itemSlot = panel.itemSlots[tier.level];
		// Child 0 is the icon that ShopPanel.Fix placed first in the slot.
		GameObject icon = itemSlot.transform.GetChild(0).gameObject;
		GameObject child = icon.transform.GetChild(0).gameObject;
		child.AddComponent<PulsingButton>();
		
		currentPanel = panel;
		currentTier = tier;
		
		// take info from the tier
		PartBase prefabPart = panel.prefab.GetComponent<PartBase>();
		textName.text = prefabPart.GetDisplayName();
		textName.color = tier.colorUI;
		
		textTier.text = "Tier " +(tier.level+1);
		textTier.color = tier.colorUI;
		
		textDescription.text = prefabPart.GetDescription();
		
		healthMeasureUI.Fix(prefabPart.GetMaxHealthMeasure(tier), tier.colorUI, tier.colorText);
		foreach(MeasureUI mUI in otherMeasureUIs) {
			Destroy(mUI.gameObject);
		}
		Measure[] measureList = prefabPart.GetOtherMeasures(tier).ToArray();
		otherMeasureUIs = new MeasureUI[measureList.Length];
		for(int i = 0; i < measureList.Length; i++) {
			Measure measureOfOtherStat = measureList[i];
			// Each extra stat bar is a copy of the health bar, appended in list order; the notes
			// line is then moved below them.
			GameObject measureObject = Instantiate(healthMeasureUI.gameObject, detailsContainer);
			MeasureUI measureUI = measureObject.GetComponent<MeasureUI>();
			otherMeasureUIs[i] = measureUI;
			measureUI.Fix(measureOfOtherStat, tier.colorUI, tier.colorText);
			measureObject.transform.SetAsLastSibling();
		}
		textNotes.text = prefabPart.GetRequiresBattery() ? "*requires battery" : string.Empty;
		textNotes.transform.SetAsLastSibling();
		
		int cost = panel.prices[tier.level];
		textCost.text = string.Format("${0:n0}", cost);
		UpdateWallet();
		buttonBuy.color = tier.colorUI;
		Text buttonText = buttonBuy.transform.Find("Text").GetComponent<Text>();
		buttonText.color = tier.colorText;
		
		LayoutRebuilder.ForceRebuildLayoutImmediate(detailsContainer);
	}
	
	public void UnselectItem(ShopPanel panel, Tier tier) {
		if(panel == null || tier == null) {
			return;
		}
		GameObject itemSlot = panel.itemSlots[tier.level];
		Transform iconTransform = itemSlot.transform.GetChild(0);
		PulsingButton pulse = iconTransform.transform.GetChild(0).gameObject.GetComponent<PulsingButton>();
		if(pulse != null) {
			pulse.SelfDestruct();
		}
	}
	
	public void UpdateWallet(int amount = -1) {
		// -1 means show the live cash; the purchase count-down passes explicit amounts instead.
		if(amount == -1) {
			amount = CoinController.cash;
		}
		textWallet.text = string.Format("${0:n0}", amount);
	}
	
	public void Buy() {
		if(Ship.local == null) {
			return;
		}
		int cost = currentPanel.prices[currentTier.level];
		if(CoinController.cash >= cost) {
			string nonPremiumTiers = currentPanel.nonPremiumTiers;
			// A tier is buyable without premium when its level, as text, appears in
			// nonPremiumTiers.
			if(InAppPurchases.hasBoughtPremium || nonPremiumTiers.Contains("" + currentTier.level)) {
				// Looks for a free spot within 100 of the local ship; on failure the no-room
				// notice shows and nothing is charged.
				Vector2 spawnPos; bool success = RandomSpawner.GetSpawnPos(out spawnPos, Ship.local.transform.position, 100);
				if(success) {
					GameObject prefab = currentPanel.prefab;
					PartBase part = PartBase.SpawnLonePart(prefab, spawnPos, currentTier);
					// The whole cost is taken here; the scheduled ticks below only redraw this
					// pane's wallet label.
					CoinController.cash -= cost;
					CoinController.UpdateWalletText();
					Debug.Log("Bought");
		
					ChaseCam cam = Main.instance.GetComponent<ChaseCam>();
					bool doTowardsPart = true;
					float transTime = 1f;
					float animationTime = 0.5f; // The time for the particle to be shown falling down.
					float timePoint = 0;
					Audio.Play(Audio.clipDeepPop);
					// Touch stays blocked and the camera stays simulated until the final delayed
					// action undoes both.
					InputAbstraction.blockTouch = true;
					cam.simulateUpdate = true;
					
					shockwaveController.CreateShockwave(buttonBuy.GetComponent<RectTransform>().position, 0.5f);
					buttonBuy.GetComponent<PulsingButton>().ComeToAStop();
					
					float dt = 0.15f;
					// Schedules one delayed tick per coin of cost. walletAmount is declared inside
					// the loop, so each closure keeps its own value. With 500 cash and cost 3,
					// cash is now 497 and the ticks show 499, 498 and 497 at 0.15, 0.288 and 0.415
					// s.
					for(int i = 1; i <= cost; i++) {
						int walletAmount = CoinController.cash+cost-i;
						timePoint += dt;
						Util.DelayedAction(timePoint, () => {
							UpdateWallet(walletAmount);
							Audio.PlayOnChannel(Audio.clipButtonClick, false, channelWalletDec, 0.7f, 1.5f);
						});
						// Each gap shrinks by 8% down to a 0.06 s floor, which is reached after
						// about eleven ticks.
						dt *= 0.92f; if(dt < 0.06f) dt = 0.06f;
					}
					
					timePoint += 0.2f;
					Util.DelayedAction(timePoint, () => {
						overlayOverride.targetAlpha = 0;
					});
					if(doTowardsPart) {
						Util.DelayedAction(timePoint, () => {
							cam.Peek(spawnPos, 4f, transTime, animationTime);
						});
						timePoint += transTime;
					}
							
					// After the count-down: a 0.2 s pause and overlay fade, transTime of camera
					// peek, the reveal at animStartTime, animationTime of display, then another
					// transTime before everything is restored.
					float animStartTime = timePoint;
					// The part stays hidden from spawn until the reveal, so it appears together
					// with the effect.
					part.isHidden = true;
					timePoint -= 0.17f;
					Util.DelayedAction(timePoint, () => Audio.Play(Audio.clipSlamDown));
					timePoint += 0.17f;
					Util.DelayedAction(animStartTime, () => {
						Vector2 pos = part.GetComponent<Collider2D>().bounds.center;
						Shockwave.CreateShockwave(pos, 1f).SetUseUnscaledTime().SetParameters(0.2f, 3f);
						Explosion.GenerateExplosion(pos, 1.5f, currentTier.color).SetUseUnscaledTime();
						Main.instance.GetComponent<ChaseCam>().Shake(UnityEngine.Random.insideUnitCircle.normalized*0.3f);
						part.isHidden = false;
					});
					animStartTime += animationTime;
					timePoint += animationTime;
					
					if(doTowardsPart) {
						timePoint += transTime;
					}
					
					Util.DelayedAction(timePoint, () => {
						overlayOverride.targetAlpha = 1;
						buttonBuy.GetComponent<PulsingButton>().CutStart();
						cam.simulateUpdate = false;
						InputAbstraction.blockTouch = false;
					});
				} else {
					Main.instanceCode.PlayErrorAudio();
					ShowNotification(notificationNoRoom);
				}
			} else {
				Main.instanceCode.PlayErrorAudio();
				ShowNotification(notificationPremiumOnly);
			}
		} else {
			Main.instanceCode.PlayErrorAudio();
		}
	}

	public void ShowNotification(GameObject notification) {
		// Hides every child of the background before showing the chosen notice, so earlier notices
		// under it don't linger.
		for(int i = 0; i < notificationBackground.transform.childCount; i++) {
			notificationBackground.transform.GetChild(i).gameObject.SetActive(false);
		}
		notificationBackground.SetActive(true);
		notification.SetActive(true);
	}
}
