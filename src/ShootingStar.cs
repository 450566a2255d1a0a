/*
 * Moves its object toward its own left at 80 units per second while turning it 15 degrees per
 * second about z, then destroys it one second after Start.
 */
using UnityEngine;

public class ShootingStar : MonoBehaviour
{
	private float spawnTime;

	private void Start()
	{
		spawnTime = Time.time;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		Vector3 eulerAngles = transform.eulerAngles;
		eulerAngles.z += 15f * deltaTime;
		transform.eulerAngles = eulerAngles;
		transform.position += -transform.right * 80f * deltaTime;
		float age = Time.time - spawnTime;
		if (age > 1f)
		{
			Object.Destroy(gameObject);
		}
	}

	private void FixedUpate()
	{
	}
}
