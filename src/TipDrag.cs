/*
 * Draws a drag hint: a solid line over the path covered so far, a dotted line for the rest, and a
 * pointer that moves from start to end as the cycle progresses.
 */
using UnityEngine;

public class TipDrag : Tip
{
	public SpriteRenderer pointer;

	public System.Func<Vector2> start;
	public System.Func<Vector2> end;

	public override void Start()
	{
		base.Start();
	}

	public override void Draw(float t, float alphaOverride)
	{
		Color whiteTransparent = new Color(1, 1, 1, alphaOverride);

		Vector2 start = this.start();
		Vector2 end = this.end();
		Vector2 lerp = Vector2.Lerp(start, end, t);
		Vector2 direction = (end - start);

		MultiLineRenderer.DrawLine(start, lerp, lineThickness, whiteTransparent); // inner line
		MultiLineRenderer.DrawLineDotted(end, lerp, lineThickness, lineDotSolidLen, lineDotSpaceLen, whiteTransparent); // outer dotted line

		// Pointer
		pointer.color = whiteTransparent;
		pointer.transform.localPosition = Vector2.Lerp(start, end, t);
		float angle = Util.FixEulerAng(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		// A direction whose angle magnitude exceeds 90 degrees is turned by 180, e.g. 135 becomes
		// -45.
		if (Mathf.Abs(angle) > 90)
			angle -= 180;
		pointer.transform.eulerAngles = new Vector3(0, 0, angle);
	}
}
