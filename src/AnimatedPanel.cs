/*
 * Scales a panel between zero and its original size along a curve that overshoots before settling,
 * and fades an optional background with it. PopOpen and Close only set the target. Update moves
 * progress toward that target each frame. When a closing panel reaches zero, it deactivates the
 * panel and the background, which stops Update until PopOpen activates them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedPanel : MonoBehaviour {

    //0 < peakX < 1.15
    //0 < peakY < 1
    //a alone defines parabola (where tangent of peak is 0)
    //animationTime is the time it takes to move from 0 to 1.
    
    const float animationTime = 0.5f;
    const float peakX = 0.95f;
    const float peakY = 1.05f;
    const float animationRate = 2f; // 1 / animationTime

    public CanvasGroup background;

    bool open;

    float t;
    bool initialized;
    Vector3 baseScale;

    // t is from 0 -> 1 representing animation progress.
    
    float targetT
    {
        get
        {
            return open ? 1 : 0;
        }
    }

    void Awake()
    {
        if (this.initialized)
            return;
        // The original scale is recorded before zeroing, so the panel starts hidden and every
        // later scale is a multiple of it.
        baseScale = this.transform.localScale;
        this.initialized = true;
        this.transform.localScale = Vector3.zero;
    }

    public void PopOpen() // Actually just opens it. Poppy bit is in Update.
    {
        this.open = true;
        gameObject.SetActive(true);
        if (background != null)
            background.gameObject.SetActive(true);
    }

    // does not clase it against input or anything, just animates it closed.

    public void Close()
    {
        open = false;
    }

	void Update ()
    {
        var dif = targetT - t;
        // Unscaled time keeps this running while Time.timeScale is zero. At rate 2, a full open or
        // close takes 0.5 s.
        var delta = Time.unscaledDeltaTime * animationRate;
        if (Mathf.Abs(dif) < delta)
        {
            t = targetT;
        }
        else
        {
            t += Mathf.Sign(dif) * delta;
        }
        float x = t;

        float a = -(peakY - 1) / (peakX * peakX - peakX);
        float c = -2 * a;
        float b = (1 - c);
        // With these constants the curve is about -2.105x² + 3.105x: 0 at t 0, about 1.03 at t
        // 0.5, a peak near 1.145 at t 0.74, and exactly 1 at t 1.
        float val = c * x * x + b * x;

        transform.localScale = this.baseScale * val;

        if (background != null)
            background.alpha = t;

        // should the panel be closed?
        if (!open && Mathf.Approximately(t, 0))
        {
            gameObject.SetActive(false);
            if (background != null)
                this.background.gameObject.SetActive(false);
        }
	}
}
