/*
 * On Awake, initializes SaveLoad and resets chromatic aberration intensity to zero on the main
 * camera's post-processing profile.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class CrossSceneController : MonoBehaviour {
	public static bool allLoadedInMain = false;

	public CrossSceneController() {
	}

	private void Awake() {
		SaveLoad.Initialize();
		Debug.Log("[XSC]:initialized");
		PostProcessingBehaviour postProcessing = Camera.main.GetComponent<PostProcessingBehaviour>();
		// ChaseCam writes to this same profile setting, so it is cleared here at load.
		ChromaticAberrationModel chromaticAberration = postProcessing.profile.chromaticAberration;
		var setting = chromaticAberration.settings;
		setting.intensity = 0f;
		chromaticAberration.settings = setting;
	}
}
