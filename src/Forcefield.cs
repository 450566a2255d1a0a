/*
 * Shows short-lived impact marks on a forcefield. OnHit spawns an inner-hit sprite at the impact
 * when both the impact and a point 0.6 further along the shot lie at least 0.25 inside the field's
 * x scale. Otherwise it places an edge-hit sprite at the container's center, rotated toward the
 * impact. Each mark is timestamped, faded by Update over one second, then destroyed. Marks live
 * under a child container whose world rotation is reset every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Forcefield : MonoBehaviour {

	private const float hitMaxLife = 1;

	private GameObject hitsObject;
    private Dictionary<GameObject, float> hits = new Dictionary<GameObject, float>();

    private void Start() {
		hitsObject = new GameObject();
		hitsObject.name = "Hits";
		hitsObject.transform.SetParent(transform, false);
    }

    private void Update() {
		// Keeps the container unrotated in world space, so marks do not turn with the field.
		hitsObject.transform.eulerAngles = Vector3.zero;
		LinkedList<GameObject> cleanup = new LinkedList<GameObject>();
		foreach(KeyValuePair<GameObject, float> pair in hits) {
			GameObject hitObj = pair.Key;
            float hitTime = pair.Value;
			float life = (hitTime + hitMaxLife - Time.time);
			float lifeFrac = life / hitMaxLife;
			if (life > 0) {

				SpriteRenderer renderer = hitObj.GetComponent<SpriteRenderer>();
				Color c = renderer.color;
				// Fifth-power fade: alpha is about 0.03 at half life, so marks vanish quickly.
				c.a = lifeFrac * lifeFrac * lifeFrac * lifeFrac * lifeFrac;
				renderer.color = c;
			} else {
				cleanup.AddLast(hitObj);
			}
		}
		foreach (GameObject go in cleanup) {
			Destroy(go);
			hits.Remove(go);
		}
	}

    public void ClearHits() {
        hits.Clear();
        if (hitsObject != null) {
            foreach (Transform t in hitsObject.transform) {
                Destroy(t.gameObject);
            }
        }
    }

    public void OnHit(Vector2 pos, Vector2 dir) {
		Vector2 localPos = hitsObject.transform.InverseTransformPoint(pos);
		Vector2 effective = localPos * transform.localScale.x; // only relative to x because it will mostly be uniform in x or y
		Vector2 effectiveDir = effective + (dir.normalized * 0.6f); // 0.6f is roughly the actual impact distance
		
		float size = transform.lossyScale.x;

		// E.g. field size 2 with an impact 1.5 from center gives 0.5 and passes; at 1.8 it fails
		// and the edge mark is used.
		if (size - effective.magnitude >= 0.25f && size - effectiveDir.magnitude >= 0.25f) {
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			GameObject hit = GameObject.Instantiate(ResourceLoader.prefabForcefieldInnerHit, pos, Quaternion.AngleAxis(angle, Vector3.forward));
			hit.transform.SetParent(hitsObject.transform, true);
            hits.Add(hit, Time.time);
            return;
		}

        GameObject hitOutside = GameObject.Instantiate(ResourceLoader.prefabForcefieldHit, Vector3.zero, Quaternion.AngleAxis(Mathf.Atan2(localPos.y, localPos.x) * Mathf.Rad2Deg, Vector3.forward));
        hitOutside.transform.SetParent(hitsObject.transform, false);
        hits.Add(hitOutside, Time.time);
    }
}
