/*
 * One shop row for a part: Fix builds each tier slot, and SelectItem forwards a chosen tier to the
 * shared DisplayUpdator. prices and Tier.tiers are indexed by slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour {
	public string title;
	public GameObject prefab;
	public GameObject iconPrefab;
	public int[] prices;
	
	public Text panelText;
	public GameObject[] itemSlots;
	
	public DisplayUpdator displayUpdator;

	public string nonPremiumTiers = "0";

	public void Fix() {
		panelText.text = title;
		for(int i = 0; i < itemSlots.Length; i++) {
			GameObject container = itemSlots[i];
			GameObject icon = Instantiate(iconPrefab, container.transform, false);
			// Kept as child 0, where DisplayUpdator looks for it.
			icon.transform.SetAsFirstSibling();
			Image[] images = icon.GetComponentsInChildren<Image>();
			foreach(Image image in images) {
				// The tier colour is moved 30% toward white; each image keeps its own alpha.
				Color colorToSet = Color.Lerp(Tier.tiers[i].color, Color.white, 0.3f);
				colorToSet.a = image.color.a;
				image.color = colorToSet;
			}
			
			container.transform.Find("Price").GetComponent<Text>().text = "" + prices[i];
			
			container.AddComponent<ItemSlot>().tierLevel = i;
			// A star marks tiers whose level text is absent from nonPremiumTiers; the default "0"
			// leaves only the first tier free.
			bool isPremiumTier = !nonPremiumTiers.Contains(i+"");
			container.transform.Find("Star").gameObject.SetActive(isPremiumTier);
		}
	}

	public void SelectItem(int tierLevel) {
		Audio.PlayOnChannel(Audio.clipButtonClick, false, Audio.channelButtonClick, 1, 1);
		displayUpdator.SelectItem(this, Tier.tiers[tierLevel]);
	}
}
