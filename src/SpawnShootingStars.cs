/*
 * Spawns shooting stars at random as children, at local x 30 and a random height.
 */
using UnityEngine;

public class SpawnShootingStars : MonoBehaviour
{
	public GameObject ssPrefab;

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		float roll = Random.Range(0f, 1.5f);
		// Chance per step is fixedDeltaTime / 1.5; a 0.02 s step gives about 1.3%, near 0.67 stars
		// per second.
		if (fixedDeltaTime > roll)
		{
			SpawnStar();
		}
	}

	public void SpawnStar()
	{
		float y = Random.Range(-15f, 8f);
		Vector2 localPos = new Vector2(30f, y);
		GameObject star = Object.Instantiate<GameObject>(ssPrefab);
		star.transform.SetParent(transform);
		star.transform.localPosition = localPos;
	}
}
