/*
 * Builds the shop's panels at start. Each child ShopPanel except the template gets clones of the
 * template's title text and item slots, and shares its DisplayUpdator. Only then can Fix, which
 * reads those, run on every panel; afterwards the current panel opens on tier 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListFiller : MonoBehaviour {
	public ShopPanel template;
	
	bool started = false;
	
	void Start() {
		started = true;
		ShopPanel[] panels = GetComponentsInChildren<ShopPanel>();
		foreach(ShopPanel panel in panels) {
			if(panel == template) {
				continue;
			}
			panel.panelText = Instantiate(template.panelText, panel.transform, false);
			panel.itemSlots = new GameObject[template.itemSlots.Length];
			for(int i = 0; i < panel.itemSlots.Length; i++) {
				panel.itemSlots[i] = Instantiate(template.itemSlots[i], panel.transform, false);
			}
			panel.displayUpdator = template.displayUpdator;
		}
		foreach(ShopPanel panel in panels) {
			panel.Fix();
		}
		template.displayUpdator.SelectItem(template.displayUpdator.currentPanel, Tier.tiers[0]);
	}
	
	void OnEnable() {
		if(started) {
			template.displayUpdator.UpdateWallet();
		}
	}
}
