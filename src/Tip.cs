/*
 * Runs a repeating fade-in, animate, fade-out cycle and passes progress and alpha to Draw, which
 * subclasses override to render the hint. After each cycle repsUsed grows; the tip restarts while
 * reps remain and destroys itself otherwise.
 */
using UnityEngine;

public class Tip : MonoBehaviour
{
	protected const float fadeDuration = .5f;

	protected const float lineThickness = .05f;
	protected const float lineDotSolidLen = .1f;
	protected const float lineDotSpaceLen = .1f;

	float animationLastBegunTime;

	public float animationDuration = 1f;

	public int repsTotal = 1;
	/// <summary>
	/// A negative repsTotal always reports 1, so the tip repeats without end; e.g. repsTotal 2 runs
	/// one more cycle after the first.
	/// </summary>
	public int repsRemaining { get { return repsTotal >= 0 ? repsTotal - repsUsed : 1; } }
	public int repsUsed { get; private set; }

	/// <summary>
	/// Virtual method (this came before the implementation of virtual methods).
	/// </summary>
	public virtual void Start()
	{
		animationLastBegunTime = Time.time;
	}

	/// <summary>
	/// Final method (this came before the implementation of virtual methods).
	/// </summary>
	void Update () {

		float elapsedTime = Time.time - animationLastBegunTime;

		// With animationDuration 1: fade in from 0 to 0.5 s, animate from 0.5 to 1.5 s, fade out
		// from 1.5 to 2 s, then the cycle ends.
		if (elapsedTime < fadeDuration)
		{
			// Fade in

			float elapsedFraction = elapsedTime / fadeDuration;

			TryDraw(0f, elapsedFraction);
		}
		else if (elapsedTime < fadeDuration + animationDuration)
		{
			// Ongoing

			float phaseElapsed = (elapsedTime - fadeDuration);
			float elapsedFraction = phaseElapsed / animationDuration;

			TryDraw(elapsedFraction, 1f);
		}
        else if (elapsedTime < 1f + animationDuration) // fade duration + animation duration + .5f
		{
			// Fade out

			float phaseElapsed = (elapsedTime - fadeDuration - animationDuration);
			// The fade-out lasts 1 - fadeDuration, which is 0.5 s.
			float elapsedFraction = phaseElapsed / (1f - fadeDuration);

			TryDraw(1f, 1f - elapsedFraction);
		}
		else
		{
			repsUsed++;
			if (repsRemaining > 0)
			{
				animationLastBegunTime = Time.time;
			} else
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Attempt to draw. If the drawing method throws an exception, destroy the Tip object.
	/// </summary>
	void TryDraw(float elapsedFraction, float alphaOverride)
	{
		// Any exception from Draw, such as a position delegate touching a destroyed object, ends
		// the tip instead of failing every frame.
		try
		{
			Draw(elapsedFraction, alphaOverride);

		} catch(System.Exception)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Virtual method, called every frame.
	/// </summary>
	/// <param name="elapsedFraction">The fraction of the total animation duration that has elapsed.</param>
	/// <param name="alphaOverride">For linear fading animations.</param>
	public virtual void Draw(float elapsedFraction, float alphaOverride)
	{
		// abstract
	}
}
