/*
 * Main menu controller: on wake it restores normal time scale and audio, loads resources, and finds the
 * object tagged "Cross Scene", creating one from a loaded prefab if none exists. Menu buttons call
 * its public methods for click audio, settings load and save, and the premium purchase, which is
 * passed to that object's InAppPurchases component.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
	public Button[] buyPremiumButtons;

	private GameObject crossSceneController;

	private void Awake()
	{
		// Set here in case an earlier scene left time and audio paused, or time slowed.
		Time.timeScale = 1f;
		AudioListener.pause = false;
		ResourceLoader.LoadAll();
		crossSceneController = GameObject.FindGameObjectWithTag("Cross Scene");
		if (crossSceneController == null)
		{
			crossSceneController = Object.Instantiate<GameObject>(ResourceLoader.prefabCrossSceneController);
		}
	}

	public void PlayButtonClickAudio()
	{
		Audio.PlayOnChannel(Audio.clipButtonClick, false, Audio.channelButtonClick, 1f, 1f, false);
	}

	public void LoadMeta()
	{
		SaveLoad.LoadMeta();
	}

	public void SaveMeta()
	{
		SaveLoad.SaveMeta();
	}

	private void FixedUpdate()
	{
		// Checked every physics step, so the buttons switch to the purchased state soon after the
		// flag turns true.
		if (InAppPurchases.hasBoughtPremium)
		{
			Button[] array = buyPremiumButtons;
			foreach (Button val in array)
			{
				val.interactable = false;
				PulsingButton component = val.GetComponent<PulsingButton>();
				component.ComeToAStop();
				val.GetComponent<Text>().text = "Premium\nPurchased";
			}
		}
	}

	public void BuyPremium()
	{
		crossSceneController.GetComponent<InAppPurchases>().BuyPremium();
	}
}
