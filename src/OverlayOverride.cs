/*
 * Eases the CanvasGroup alpha toward targetAlpha by rate per unscaled second, snapping once within
 * one step; at rate 10, a full fade takes 0.1 s.
 */
using UnityEngine;

public class OverlayOverride : MonoBehaviour {
	public float targetAlpha = 1;
	public float rate = 10;

	// Update is called once per frame
	void Update () {
		CanvasGroup cGroup = GetComponent<CanvasGroup>();
		float alpha = cGroup.alpha;
		float change = rate * Time.unscaledDeltaTime;

		if(Mathf.Abs(targetAlpha - alpha) <= change) {
			alpha = targetAlpha;
		} else {
			alpha += Mathf.Sign(targetAlpha - alpha) * change;
		}
		cGroup.alpha = alpha;
	}
}
