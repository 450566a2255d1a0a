/*
 * Fades a background graphic in while hovered and out otherwise. It runs from fully transparent up
 * to the alpha the graphic had at Start, over timeToChange seconds of unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHoverBackground : MonoBehaviour {

    public float timeToChange = 0.5f;
    public GameObject backgroundObject;

    bool hovering;
    /// <summary>
    /// Fade progress from 0 to 1, multiplied by baseAlpha before use.
    /// </summary>
    float alpha;

    float baseAlpha;

    MaskableGraphic maskable;

	// Use this for initialization
	void Start () {
        maskable = backgroundObject.GetComponent<MaskableGraphic>();
        var color = maskable.color;
        baseAlpha = color.a;
        color.a = 0;
        maskable.color = color;
    }

    public void HoverBegin()
    {
        hovering = true;
    }
    public void HoverEnd()
    {
        hovering = false;
    }

    // Update is called once per frame
    void Update () {
        float timeScalar = 1 / timeToChange;

        if (hovering)
        {
            // With timeToChange 0.5, progress moves 2 per second. A base alpha of 0.6 shows 0.3
            // halfway.
            alpha += timeScalar * Time.unscaledDeltaTime;
        }
        else
        {
            alpha -= timeScalar * Time.unscaledDeltaTime;
        }
        alpha = Mathf.Clamp01(alpha);

        float alphaToUse = alpha * baseAlpha;
        var color = maskable.color;
        color.a = alphaToUse;
        maskable.color = color;
    }
}
