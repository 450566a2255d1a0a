/*
 * Runs the case-opening screen as a horizontal reel of slots. Open binds a Case and pauses the
 * game. TrySpin spends a respin, where needed, and Spin draws the new prize before the reel moves.
 * Update runs on unscaled time, so it works while paused: it winds the reel back, springs it
 * toward targetDist, and when it overshoots it snaps back, calls Finish and pops the prize panel.
 * IncOffset recycles slot objects between the list ends and places the prize in one of them.
 * FixSlots lays out the slots every frame. TryClaim passes the prize to Case.Convert only for
 * premium buyers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class CaseUI : MonoBehaviour {
	public static CaseUI instance;

	public GameObject slotsPanel;
	/// <summary>
	/// Ordered left to right; IncOffset moves nodes between the ends instead of creating new ones.
	/// </summary>
	private LinkedList<GameObject> slots = new LinkedList<GameObject>();
	public float left = -350;
	public float right = 350;
	private float slotWidth = 106;
	public GameObject slotPrefab;

	public AnimatedPanel prizePanel;
	public Text prizePanelHeader;
	public GameObject prizePanelItemSlot;

	public GameObject subPanelRegular;
	public GameObject subPanelRespin;
	public Text respinText;
	public Button respinButton;
	public GameObject displaySlot;
	public Button claimButton;

	public DisplayUpdator displayUpdator;


	/// <summary>
	/// Far in the past, so Update's wind-up phases do not run before the first spin.
	/// </summary>
	private float lastSpun = -10000f;

	/// <summary>
	/// offset is the scroll within one slot width. dist is the total scrolled since Spin, compared
	/// against targetDist.
	/// </summary>
	private float offset;
	private float dist;
	private float speed;

	private const float speedFriction = 0f;
	private const float speedDampen = 1.8f;

	private readonly Color highlightColor = new Color(1f, 1f, 1f, 1f);

	private bool isSpinning = false;
	private float targetDist;
	private bool targetSlotFilled = false;

	private const float windUpDur = 0.2f;
	private const float holdDur = 0.3f;
	private const float accelDur = 1f;

	private Case currentCase;
	private Item lastKnownPrize;

	private bool isSlowingDown;

	/// <summary>
	/// Storing the instance here is what lets Case.Open reach this UI.
	/// </summary>
	private CaseUI() {
		CaseUI.instance = this;
	}

	/// <summary>
	/// The old icon children are destroyed (Unity defers this to the end of the frame), and then
	/// the item adds its own icon under the slot.
	/// </summary>
	private void FillSlot(GameObject slot, Item item) {
		foreach (Transform child in slot.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
		item.CreateIcon(slot.transform);
	}

	public void FixSlots() {
		float left = this.left + slotWidth / 2;
		// Starts one grid-aligned slot left of the visible area and shifted by offset, so the
		// slots slide smoothly as offset grows.
		var slotX = left - offset - Util.Mod(left, slotWidth);
		var node = this.slots.First;
		GameObject centerSlot = null;
		// Slots are laid out until one lies past the right edge. Missing ones are instantiated on
		// demand and given random filler.
		while (slotX <= right + slotWidth / 2) {
			GameObject slot;
			if (node != null)  {
				slot = node.Value;
			} else {
				slot = UnityEngine.Object.Instantiate(slotPrefab, this.slotsPanel.transform, false);
				this.slots.AddLast(slot);
				node = this.slots.Last;
				this.FillSlot(slot, Case.GenerateItem(false));
			}
			slot.SetActive(true);


			// The centre slot is the first one whose x exceeds -slotWidth/2, which is the slot
			// covering x = 0.
			if (centerSlot == null && slotX > -slotWidth / 2) {
				centerSlot = slot;
			}
			Color color = slotPrefab.GetComponent<Image>().color;
			// While the reel is slowing, the centre slot fades toward highlightColor as speed
			// falls. It is fully highlighted at speed 0 and shows the prefab colour at 2000 or
			// more.
			slot.GetComponent<Image>().color = (centerSlot == slot && this.isSpinning && this.isSlowingDown) ? Color.Lerp(this.highlightColor, color, speed / 2000f) : color;
			RectTransform slotRect = slot.GetComponent<RectTransform>();
			Vector2 localPosition = slotRect.localPosition;
			localPosition.x = slotX;
			slotRect.localPosition = localPosition;
			slotX += slotWidth;
			node = node.Next;
		}
		// Surplus slots are hidden, not destroyed, so later layouts can reuse them.
		while (node != null) {
			node.Value.SetActive(false);
			node = node.Next;
		}
	}

	/// <summary>
	/// Each whole slot width crossed wraps offset and rotates one node to the other end with a new
	/// icon. Forward motion moves the first node to the end; backward (wind-up) motion moves the
	/// last node to the front.
	/// </summary>
	private void IncOffset(float x) {
		offset += x;
		dist += x;
		if (x > 0f) {
			while (offset >= slotWidth) {
				offset -= slotWidth;
				if (slots.Count > 1)
				{
					var node = slots.First;
					slots.RemoveFirst();
					slots.AddLast(node);
					// The prize goes into the first recycled slot once the distance remaining is
					// within right + slotWidth. That slot then travels from the right end to about
					// the centre by the time dist reaches targetDist.
					if (!targetSlotFilled && dist + right + slotWidth >= targetDist)
					{
						this.FillSlot(node.Value, currentCase.prize);
						targetSlotFilled = true;
					}
					else
					{
						this.FillSlot(node.Value, Case.GenerateItem(false));
					}
				}
			}
		} else {
			while (offset <= 0f) {
				offset += slotWidth;
				if (this.slots.Count > 1) {
					var node = this.slots.Last;
					this.slots.RemoveLast();
					this.slots.AddFirst(node);
					this.FillSlot(node.Value, Case.GenerateItem(false));
				}
			}
		}
	}

	public void Open(Case c) {
		// A running spin is cut short. Switching to another case also resets the shown prize to
		// that case's current prize.
		if (isSpinning) {
			Finish();
		}
		if (c != currentCase) {
			currentCase = c;
			lastKnownPrize = c.prize;
			Finish();
		}
		UpdateSubPanels();
		PauseController pauseController = PauseController.instance;
		// Pauses only if the game is not already paused, so reopening over a paused game does not
		// pause it twice.
		if (!PauseController.paused) {
			pauseController.Pause(pauseController.caseUI);
		}
	}

	public void TrySpin() {
		if (isSpinning) {
			return;
		}
		Case c = currentCase;
		if (c == null) {
			return;
		}
		// The first spin, made while the case has no prize, is free. Later spins cost one respin
		// and are refused at zero.
		if (c.prize == null) {
			Spin();
		} else if (c.respins > 0) {
			c.respins--;
			Spin();
		}
	}

	private void Spin() {
		Case c = currentCase;
		// The previous prize stays on display while the new one is drawn now, so IncOffset can
		// place it on the reel.
		lastKnownPrize = c.prize;
		c.prize = Case.GenerateItem(true);
		speed = 0f;
		lastSpun = Time.unscaledTime;
		isSpinning = true;
		dist = offset;
		// The target is 300 slots plus or minus 0.3 of a slot. With a width of 106 this gives
		// 31768.2 to 31831.8, so the reel stops at a slightly different point within the slot each
		// time.
		targetDist = slotWidth * (300f + UnityEngine.Random.Range(-0.3f, 0.3f));
		targetSlotFilled = false;
		UpdateSubPanels();
	}

	private bool SlowDown(float mod) {
		// Decays speed by 1.8 per second times mod, exponentially. For example, speed 1000 at a
		// 0.02 s frame drops by 36. If the drop would pass zero, speed is set to 0 and true is
		// returned.
		float speedDrop = speed * speedDampen * Time.unscaledDeltaTime * mod;
		float speedDropSize = Mathf.Abs(speedDrop);
		if (speedDropSize > Mathf.Abs(this.speed)) {
			speed = 0f;
			return true;
		}
		speed -= speedDrop;
		return false;
	}

	private string GetYouFoundMessage(Item item) {
		string text = "[no item]";
		if (item is ItemPart) {
			ItemPart itemPart = (ItemPart) item;
			Color color = Tier.tiers[itemPart.tierLevel].color;
			string colorTag = "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">";
			text = itemPart.partPrefab.GetComponent<PartBase>().GetDisplayName();
			// tierLevel is shown one-based inside a colour tag taken from its tier, for example "a
			// Tier-2 …" for tierLevel 1.
			text = "a " + colorTag + "Tier-" + (itemPart.tierLevel + 1) + " " + text + "</color>";
		} else if (item is ItemCash) {
			ItemCash itemCash = (ItemCash) item;
			text = "<color=#DFDA34FF>" + itemCash.cash + " coins</color>";
		}
		return "You found " + text;
	}

	private void UpdateSubPanels() {
		Case c = currentCase;
		Item item = lastKnownPrize;
		// The regular panel shows until a prize is known. After that, the respin panel shows the
		// find message and remaining respins.
		if (item != null) {
			subPanelRegular.SetActive(false);
			subPanelRespin.SetActive(true);
			bool hasRespins = c.respins > 0;
			string youFoundMessage = GetYouFoundMessage(item);
			// The count reads "no respins" at 0, "1 respin" at 1, and "3 respins" at 3.
			respinText.text = string.Concat(new object[] {
				youFoundMessage,
				"\nThis case has ",
				hasRespins ? ("" + c.respins) : "no",
				" respin",
				(c.respins != 1) ? "s" : ""
			});
			respinButton.interactable = hasRespins;
			respinButton.GetComponent<CanvasGroup>().alpha = (hasRespins ? 1f : 0.2f);
			if (!hasRespins) {
				respinButton.GetComponent<PulsingButton>().ComeToAStop();
			}
			FillSlot(displaySlot, item);
			// Claiming is blocked both during a spin and after the case is claimed.
			claimButton.interactable = (!c.claimed && !isSpinning);
			claimButton.GetComponent<CanvasGroup>().alpha = ((!c.claimed && !isSpinning) ? 1f : 0.2f);
			if (c.claimed) {
				claimButton.GetComponent<PulsingButton>().ComeToAStop();
			}
		} else {
			subPanelRegular.SetActive(true);
			subPanelRespin.SetActive(false);
		}
	}

	public void Finish() {
		if (isSpinning) {
			// Setting dist to exactly targetDist stops Update's dist > targetDist check from
			// firing again. The panels refresh 0.5 s later.
			dist = targetDist;
			isSpinning = false;
			isSlowingDown = false;
			lastKnownPrize = currentCase.prize;
			Util.DelayedAction(0.5f, () => {
				UpdateSubPanels();
			});
		}
	}

	private void Update() {
		float time = Time.unscaledTime - lastSpun;
		if (time < windUpDur) {
			// For the first 0.2 s the reel accelerates backwards at 750 per second² (about -150 at
			// the end). It then decays until 0.5 s, and after that a spring adds 0.9 × remaining
			// distance per second, while SlowDown damps it.
			speed -= 750f * Time.unscaledDeltaTime;
		} else if (time < 0.5f) {
			this.SlowDown(1f);
		} else if (isSpinning) {
			float prevSpeed = speed;
			float distLeft = targetDist - dist;
			speed += distLeft * 0.9f * Time.unscaledDeltaTime;
			this.SlowDown(1f);
			// A floor of 5 keeps the reel creeping until it reaches the target, so it cannot stall
			// short.
			if (speed < 5f && dist < targetDist) {
				speed = 5f;
			}
			// The first frame in which speed drops switches on the centre-slot highlight for the
			// rest of the spin.
			if (speed - prevSpeed < 0f) {
				isSlowingDown = true;
			}
		}
		IncOffset(speed * Time.unscaledDeltaTime);
		// Any overshoot is undone exactly, so the reel rests at targetDist with the prize slot in
		// place.
		if (dist > targetDist) {
			speed = 0f;
			IncOffset(targetDist - dist);
			if (isSpinning) {
				Finish();
				prizePanelHeader.text = this.GetYouFoundMessage(lastKnownPrize);
				FillSlot(prizePanelItemSlot, lastKnownPrize);
				prizePanel.PopOpen();
			}
		}
		FixSlots();
	}

	public void TryClaim() {
		Case c = currentCase;
		if (c == null || c.claimed) {
			return;
		}
		// Non-premium players hear an error and see a notification instead of claiming.
		if (!InAppPurchases.hasBoughtPremium) {
			Main.instanceCode.PlayErrorAudio();
			displayUpdator.ShowNotification(displayUpdator.notificationPremiumOnly);
			return;
		}
		Main.instanceCode.PlayButtonClickAudio();
		// Convert destroys the case, and then the game resumes.
		c.Convert();
		PauseController.instance.Unpause();
	}
}
