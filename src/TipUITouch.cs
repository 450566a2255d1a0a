/*
 * Draws a tap hint on a UI Image at the delegate's position, showing the pressed sprite between
 * 0.33 and 0.67 of the animation and fading with alphaOverride; Guide.AddUITouch builds it under
 * the UI tips container.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipUITouch : Tip
{
	public Image pointer;
	public Sprite pointerNormSprite;
	public Sprite pointerDownSprite;

	public GameObject tipsContainerUI;

	public System.Func<Vector2> pos;

	public override void Draw(float t, float alphaOverride)
	{
		Color whiteTransparent = new Color(1, 1, 1, alphaOverride);

		Vector2 pos = this.pos();

		// Pointer
		pointer.color = whiteTransparent;

		pointer.transform.position = pos;
		pointer.transform.position = pointer.transform.TransformPoint(new Vector3(1f / 12f, 0, 0));
		pointer.sprite = (t > .33f && t < .67f) ? pointerDownSprite : pointerNormSprite;
	}
}
