/*
 * Fills one stat row from a Measure: the label, bar colour, bar length and number.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeasureUI : MonoBehaviour {
	public RectTransform progress;
	public Text textNum;

	public void Fix(Measure measure, Color color, Color colorText) {
		gameObject.name = measure.type.name;
		
		GetComponent<Text>().text = measure.type.name;
		
		progress.GetComponent<Image>().color = color;
		
		// Bar width is the fraction x/max: 3 of 10 scales it to 0.3.
		float ratio = (float)measure.x/measure.max;
		Vector3 scale = progress.localScale; scale.x = ratio; progress.localScale = scale;
		
		// Flipped stats pivot at the right, so their bar is anchored right and their number is
		// aligned right.
		Vector2 pivot = progress.pivot; pivot.x = measure.type.flipped ? 1 : 0; progress.pivot = pivot;
		
		textNum.text = ""+measure.x;
		textNum.color = colorText;
		textNum.alignment = measure.type.flipped ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
	}
}
