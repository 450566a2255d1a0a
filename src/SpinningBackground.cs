/*
 * Turns its object about z at degreesPerSecond, scaled by frame time.
 */
using UnityEngine;

public class SpinningBackground : MonoBehaviour
{
	public float degreesPerSecond = 1f;

	private void Start()
	{
	}

	private void Update()
	{
		Vector3 eulerAngles = transform.eulerAngles;
		eulerAngles.z += degreesPerSecond * Time.deltaTime;
		transform.eulerAngles = eulerAngles;
	}
}
