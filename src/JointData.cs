/*
 * Groups an integer grid position, a rotation and a float position into one value.
 */
using UnityEngine;

public struct JointData {
    public Vector2i posi;
    public int rot;
    public Vector2 pos;

    public JointData(Vector2i posi, int rot, Vector2 pos) {
        this.posi = posi;
        this.rot = rot;
        this.pos = pos;
    }
}
