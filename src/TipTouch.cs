/*
 * Draws a tap hint at the delegate's position, switching to the pressed sprite between 0.33 and
 * 0.67 of the animation and fading with alphaOverride.
 */
using UnityEngine;

public class TipTouch : Tip
{
	public SpriteRenderer pointer;
	public Sprite pointerNormSprite;
	public Sprite pointerDownSprite;

	public System.Func<Vector2> pos;

	public override void Draw(float t, float alphaOverride)
	{
		Color whiteTransparent = new Color(1, 1, 1, alphaOverride);

		Vector2 pos = this.pos();

		// Pointer
		pointer.color = whiteTransparent;

		pointer.transform.localPosition = pos;
		pointer.transform.localPosition = pointer.transform.TransformPoint(new Vector3(1f / 12f, 0, 0));
		pointer.sprite = (t > .33f && t < .67f) ? pointerDownSprite : pointerNormSprite;
	}
}
