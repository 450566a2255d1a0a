/*
 * A UI ring that grows and fades over maxLife seconds of unscaled time, starting at an alpha of
 * intensity, then destroys itself. UIShockwaveController spawns it and sets the intensity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShockwave : MonoBehaviour {
	public float intensity = 1f;
	public float maxLife = 0.4f;
	public float maxSize = 3f;

	float startTime;

	void Start() {
		startTime = Time.unscaledTime;
	}

	void Update() {
		float lifeFrac = (Time.unscaledTime - startTime) / maxLife;
		if (lifeFrac >= 1) {
			Destroy(gameObject); return;
		}
		transform.localScale = Mathf.Max(0.0001f, lifeFrac * maxSize) * Vector3.one;
		foreach (Graphic graphic in GetComponentsInChildren<Graphic>()) {
			Color c = graphic.color;
			c.a = intensity * (1 - lifeFrac);
			graphic.color = c;
		}
	}
}
