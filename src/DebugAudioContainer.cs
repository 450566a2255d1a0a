using UnityEngine;

public class DebugAudioContainer : MonoBehaviour {
	public DebugAudioContainer() {
	}

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		Audio.Init(gameObject, 16);
		LateUpdate();
	}

	private void LateUpdate() {
		var trans = Camera.main != null ? Camera.main.transform : null;
		if (trans != null) {
			transform.position = trans.position;
		}
	}
}
