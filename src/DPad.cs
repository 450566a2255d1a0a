/*
 * Turns one touch into a joystick vector. Every frame it recomputes the pad's centre and size, and
 * maps touches into pad space (offset from the centre divided by the pad's size). It claims a
 * finger that starts within grabDist of the centre. The stick then moves by that finger's travel
 * from where it first touched, capped at maxDist. GetOutput turns the stored travel into a
 * direction scaled through a dead zone.
 */
using UnityEngine;
using UnityEngine.UI;

public class DPad : MonoBehaviour {

    public GameObject stick;

    public float maxDist = 0.21223f;
    public float grabDist = 0.4f; // cheap hitbox system
    public float deadZonePercent = 20;

    /// <summary>
    /// -1 means no finger is held.
    /// </summary>
    int fingerId = -1;
    Vector2 startPos = Vector2.zero;

    Vector2 padCenter = Vector2.zero;
    Vector2 toScreenRatio = Vector2.one;
    Vector2 toPadRatio = Vector2.one;

    Vector2 translation = Vector2.zero;

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {

        // Recomputed each frame, so a moved or resized pad takes effect at once.
        CalculatePadCenterAndSize();
        Touch[] touches = InputAbstraction.GetTouches();

        bool hasFoundOurFinger = false;

        foreach(Touch touch in touches)
        {
            if (fingerId == -1)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    Vector2 padPos = ToPadPos(touch.position);
                    if (padPos.magnitude <= grabDist)
                    {
                        fingerId = touch.fingerId;
                        hasFoundOurFinger = true;
                        // Travel is measured from the first touch point, not from the pad centre.
                        startPos = padPos;
                    }
                }
            }
            else
            {
                if (fingerId == touch.fingerId && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                {
                    hasFoundOurFinger = true;

                    var padPos = ToPadPos(touch.position);

                    translation = padPos - startPos;
                    if (translation.magnitude > maxDist)
                    {
                        translation = translation.normalized * maxDist;
                    }

                    SetStickPos(translation);
                }
            }
        }
        // If our live finger has not turned up in this frame's array, the grab is released and the
        // stick is recentred.
        if (!hasFoundOurFinger)
        {
            // Deallocate fingerId

            fingerId = -1;
            SetStickPos(Vector2.zero);
            translation = Vector2.zero;
        }
    }

    void CalculatePadCenterAndSize()
    {
        var thisRect = this.GetComponent<RectTransform>();
        padCenter = (Vector3.zero);

        Vector3[] corners = new Vector3[4];
        // Touch positions are screen pixels and are compared with these world corners directly.
        thisRect.GetWorldCorners(corners);

        foreach(Vector2 corner in corners)
        {
            this.padCenter += corner;
        }
        padCenter /= corners.Length;

        this.toScreenRatio = thisRect.sizeDelta;
        // A size of 200×100 gives ratios 0.005 and 0.01, so a touch 40 pixels right of centre is
        // 0.2 in pad space.
        this.toPadRatio = new Vector2(1/toScreenRatio.x, 1/toScreenRatio.y);
    }

    Vector2 ToPadPos(Vector2 screenPos)
    {
        screenPos -= padCenter;
        screenPos.Scale(toPadRatio);
        return screenPos;
    }

    Vector2 ToScreenPos(Vector2 padPos)
    {
        padPos.Scale(toScreenRatio);
        padPos += padCenter;
        return padPos;
    }

    void SetStickPos(Vector2 pos) // in padSpace
    {
        pos.Scale(toScreenRatio);
        stick.GetComponent<RectTransform>().anchoredPosition = (pos);
    }

    Vector2 GetStickPos()
    {
        var result = stick.GetComponent<RectTransform>().anchoredPosition;
        result.Scale(toPadRatio);
        return result;
    }

    public Vector2 GetOutput()
    {        
        var circleMin = deadZonePercent/100.0f;
        var circleMinRadius = 1 / (1-circleMin);

        var percent = translation.magnitude / maxDist;
        // With the default 20% dead zone, travel fraction p maps to 1.25p - 0.25. So p 0.2 gives
        // 0, p 0.6 gives 0.5 and p 1 gives 1, and anything below 0.2 is clamped to 0.
        percent = Mathf.Lerp(-(circleMinRadius-1), 1, percent);
        if (percent < 0)
            percent = 0;

        // Zero travel normalizes to the zero vector, so an idle pad outputs zero.
        return translation.normalized*percent;
    }
}
