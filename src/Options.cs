/*
 * Loads the saved zoom and difficulty values into their sliders on start, the zoom only if one
 * exists, and writes both slider values back to the meta save data whenever one changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
	public Slider difficultySlider;

	public Slider zoomSlider;

	private void Start()
	{
		// Read before any slider moves: moving one saves both sliders' values.
		float difficulty = SaveLoad.metaFile.GetFloat("optionDifficulty");
		if (SaveLoad.metaFile.HasValue("optionZoom"))
		{
			zoomSlider.value = SaveLoad.metaFile.GetFloat("optionZoom");
		}
		difficultySlider.value = difficulty;
	}

	public void OnChanged()
	{
		SaveLoad.metaFile.SetFloat("optionZoom", zoomSlider.value);
		SaveLoad.metaFile.SetFloat("optionDifficulty", difficultySlider.value);
	}
}
