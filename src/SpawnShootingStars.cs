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
		float num = Random.Range(0f, 1.5f);
		// Chance per step is fixedDeltaTime / 1.5; a 0.02 s step gives about 1.3%, near 0.67 stars
		// per second.
		if (fixedDeltaTime > num)
		{
			SpawnStar();
		}
	}

	public void SpawnStar()
	{
		float num = Random.Range(-15f, 8f);
		Vector2 val = new Vector2(30f, num);
		GameObject gameObject = Object.Instantiate<GameObject>(ssPrefab);
		gameObject.transform.SetParent(transform);
		gameObject.transform.localPosition = val;
	}
}
