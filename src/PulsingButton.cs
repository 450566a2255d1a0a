/*
 * Pulses an object's scale between its start size and fraction of it once per second, in unscaled
 * time. The clock can be global, which keeps all such buttons in step, or counted from Start.
 * phaseShift offsets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulsingButton : MonoBehaviour {
	
	public float fraction = 0.9f;

    public const float SPEED = 1;

    public bool useLocalTime;
    public float phaseShift;

    Vector3 startScale;
    float startTime;
    float lastTime;

    bool isStopping = false;
    bool isStopped = false;

	// Use this for initialization
	void Start ()
    {
        startScale = transform.localScale;
        startTime = Time.unscaledTime;		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (isStopped)
            return;

        var time = useLocalTime ? Time.unscaledTime - startTime : Time.unscaledTime;
        time += phaseShift;

        // The fractional part of time wraps at each whole second, which is when the scale is back
        // at full size. Stopping there leaves the button near its start scale.
        if (isStopping && Util.Mod(time, 1) < Util.Mod(lastTime, 1))
        {
            isStopped = true;
            isStopping = false;
            return;
        }

        // Time 0 gives sin(-π/2), so percent is 0 and the scale is full. Time 0.5 gives percent 1
        // and scale times fraction, e.g. 0.9.
        var percent = Mathf.Sin((time - 0.25f) * Mathf.PI * 2) * 0.5f + 0.5f;
        var fract = Mathf.Lerp(1, fraction, percent);

		var scale = startScale * fract;
        transform.localScale = scale;

        lastTime = time;
    }
    /// <summary>
    /// Stops pulsing once the current cycle is over.
    /// </summary>
    public void ComeToAStop()
    {
        if (isStopped)
            return;
        isStopping = true;
    }
    /// <summary>
    /// Time to go to work!
    /// </summary>
    public void CutStart()
    {
        isStopped = false;
        isStopping = false;
        Update();
    }
    /// <summary>
    /// Die!
    /// </summary>
    public void SelfDestruct()
    {
        transform.localScale = startScale;
        // Removes only this component; the GameObject stays.
        Destroy(this);
    }
}
