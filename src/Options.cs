/*
 * Loads the saved zoom value into the slider on start, only if one exists, and writes the slider
 * value back to the meta save data whenever it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
	public Slider difficultySlider;

	public Slider zoomSlider;

	private void Start()
	{
		if (SaveLoad.metaFile.HasValue("optionZoom"))
		{
			zoomSlider.value = SaveLoad.metaFile.GetFloat("optionZoom");
		}
	}

	public void OnChanged()
	{
		SaveLoad.metaFile.SetFloat("optionZoom", zoomSlider.value);
	}
}
