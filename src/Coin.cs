/*
 * Moves one coin: it slides with quadratic drag from its launch velocity and spins. After Activate
 * it eases toward CoinController's target over maxLife seconds, then destroys itself, plays a
 * sound and reports the pickup. Movement runs in UpdateBeforeCamera, which another component must
 * call each frame in place of Unity's Update.
 */
using UnityEngine;

// Single coin object symbolizing +1 point.
public class Coin : MonoBehaviour
{
    // Coin movement behavior
    public const float maxLife = 1f;
    public const float initialVelMin = 3f;
    public const float initialVelMax = 10f;
    public const float friction = 2f;

    public Vector2 vel = new Vector2();
    public Vector2 pos = new Vector2(); // position used to interact with ChaseCam, equivalent to transform.position
	float activatedTime;
	bool activated;

    public float spinSign; // -1 or 1
	bool started;

	// Use this for initialization
	void Start()
	{
        pos = transform.position;
		started = true;
	}

    /// <summary>
    /// Must be updated before ChaseCam in order to allow screenshake to purely have the effect it's always supposed to have.
    /// </summary>
    public void UpdateBeforeCamera()
    {
		// pos is set only in Start, so earlier calls are ignored; an absorbed coin stops here too,
		// since it is destroyed only at the end of the frame.
		if (!started)
			return;

		float timeDelta = Time.deltaTime;

        pos += vel * timeDelta;
		
		// Example: at speed 10 with a 0.02 s step the loss is 4, leaving speed 6; a loss larger
		// than the speed stops the coin instead of reversing it.
		float decceleration = vel.magnitude * vel.magnitude * friction * timeDelta;
		if (decceleration > Mathf.Abs(vel.magnitude))
		{
			vel = Vector2.zero;
		} else
		{
			vel = vel.normalized * (vel.magnitude - decceleration);
		}

		if (!activated) {
			transform.position = pos;
		}
        else
        {
            float fraction = (Time.time - activatedTime) / maxLife;
            Vector3 previousPos = transform.position;
            Vector2 targetPos = CoinController.GetTargetPos();

            // Squaring the fraction eases in, covering a quarter of the way at half time; pos
            // keeps drifting, so the start of the path moves too.
            transform.position = Vector2.Lerp(pos, targetPos, fraction * fraction);

            if (fraction >= 1f)
            {
                Destroy(gameObject);
                started = false;
                // The destroyed coin still counts this frame, so a count of 1 or less means it is
                // the last one.
                bool isLastCoin = GameObject.FindGameObjectsWithTag("Coin").Length <= 1;
				Audio.Play(isLastCoin ? Audio.clipCoin : Audio.clipCoinCutoff, false, 1f, 1f, false);
                CoinController.OnCoinAbsorbed();
            }
        }

        Vector3 tempAngles = transform.localEulerAngles;
        tempAngles.z += 300 * spinSign * timeDelta;
        transform.localEulerAngles = tempAngles;
    }

    public void Activate()
    {
		activated = true;
		activatedTime = Time.time;
    }
}
