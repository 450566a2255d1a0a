/*
 * RandomSpawner's search for free room: GetSpawnPos tries random points in a ring around a centre
 * and takes the first one whose clear radius touches no collider on the "Solid Bounding Circle"
 * layer. Without the optional arguments it looks for a spot a few units from the centre, as the
 * shop does beside the player's ship.
 */
using UnityEngine;

public enum AsteroidType {
    Small = 1,
    Large = 2,
    Massive = 3
}

public partial class RandomSpawner {
    public static bool GetSpawnPos(out Vector2 pos, Vector2 center, int tries, float clearRadius = 1.5f, float minDistance = 3f, float maxDistance = 6f) {
        int mask = LayerMask.GetMask("Solid Bounding Circle");
        for (int i = 0; i < tries; i++) {
            pos = center + Random.insideUnitCircle.normalized * Random.Range(minDistance, maxDistance);
            if (Physics2D.OverlapCircle(pos, clearRadius, mask) == null) {
                return true;
            }
        }
        pos = center;
        return false;
    }
}
