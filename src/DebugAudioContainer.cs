/*
 * A persistent audio host: Awake initializes Audio on this object, and LateUpdate keeps it at the
 * main camera's position.
 */
using UnityEngine;

public class DebugAudioContainer : MonoBehaviour {
	public DebugAudioContainer() {
	}

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		Audio.Init(gameObject, 16);
		// Calling LateUpdate directly positions the object before its first frame.
		LateUpdate();
	}

	private void LateUpdate() {
		var cameraTransform = Camera.main != null ? Camera.main.transform : null;
		if (cameraTransform != null) {
			transform.position = cameraTransform.position;
		}
	}
}
