/*
 * Spawns a sprite ring that grows and fades, then destroys itself. CreateShockwave instantiates
 * the prefab and records Time.time as the start. The chainable setters can then switch to the
 * unscaled clock or change lifetime and size. Each frame, Update derives the scale and child alpha
 * from elapsed time divided by maxLife.
 */
using UnityEngine;

public class Shockwave : MonoBehaviour {
	public float intensity = 1f;

	float maxLife = 0.15f;
	float maxSize = 20f;
	float startTime;
	bool useUnscaledTime;

	// Update is called once per frame
	void Update () {
		float time;
		if(useUnscaledTime) {
			time = Time.unscaledTime;
		} else {
			time = Time.time;
		}
		float t = time - startTime;
		// With the defaults, 0.075 s gives lifeFrac 0.5, so scale is 10 and alpha is half of
		// intensity.
		float lifeFrac = t/maxLife;
		if(lifeFrac >= 1) {
			Destroy(gameObject); return;
		}
		float size = Mathf.Max(0.0001f, lifeFrac*maxSize);
		transform.localScale = size*Vector3.one;

		SpriteRenderer[] children = GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer child in children) {
			Color c = child.color;
			c.a = intensity*(1-lifeFrac);
			child.color = c;
		}
	}

	public static Shockwave CreateShockwave(Vector2 pos, float intensity) {
		GameObject prefab = ResourceLoader.prefabShockwave;
		GameObject shockwaveGo = Instantiate(prefab, pos, Quaternion.identity);
		Shockwave shockwave = shockwaveGo.GetComponent<Shockwave>();
		shockwave.intensity = intensity;
		shockwave.startTime = Time.time;
		return shockwave;
	}

	public Shockwave SetUseUnscaledTime() {
		// Restamps the start on the unscaled clock, because the Time.time stamp from
		// CreateShockwave is on a different clock; call this before the first Update.
		startTime = Time.unscaledTime;
		useUnscaledTime = true;
		return this;
	}

	public Shockwave SetParameters(float newMaxLife, float newMaxSize) {
		maxLife = newMaxLife;
		maxSize = newMaxSize;
		return this;
	}
}
