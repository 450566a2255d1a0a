/*
 * Turns its object about y toward the angle set by LookAt with a damped spring: the wrapped angle
 * error accelerates vel, and damping drags vel back down.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
	private const float kd = 20f;

	private const float kp = 140f;

	private float targetAngle;

	private float vel;

	public void LookAt(int x)
	{
		// Steps of 45 degrees, negated; for example, x = 2 gives -90.
		targetAngle = -x * 45f;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// Caps the step at 0.1 s so one long frame cannot overshoot.
		deltaTime = Mathf.Min(deltaTime, 0.1f);
		Vector3 eulerAngles = transform.eulerAngles;
		float angleError = Util.FixEulerAng(targetAngle - eulerAngles.y);
		vel += angleError * kp * deltaTime;
		vel -= vel * kd * deltaTime;
		eulerAngles.y += vel * deltaTime;
		transform.eulerAngles = eulerAngles;
	}
}
