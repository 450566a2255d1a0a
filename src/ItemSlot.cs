/*
 * Passes a slot click to the parent ShopPanel with the slot's tier level, and plays a click sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSlot : MonoBehaviour, IPointerClickHandler {
	public int tierLevel;

	public void OnPointerClick(PointerEventData e) {
		transform.parent.gameObject.GetComponent<ShopPanel>().SelectItem(tierLevel);
		Main.instanceCode.PlayButtonClickAudio();
	}
}
