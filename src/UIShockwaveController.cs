/*
 * Spawns a UI shockwave prefab under this object at a local position and sets its intensity.
 */
using UnityEngine;

public class UIShockwaveController : MonoBehaviour {
	public GameObject prefab;
	GameObject[] shockwaves;

	public void CreateShockwave(Vector2 pos, float intensity) {
		GameObject go = Instantiate(prefab, transform, false);
		go.transform.localPosition = pos;
		go.GetComponent<UIShockwave>().intensity = intensity;
	}
}
