/*
 * A Draggable with a settable line color and stiffer rotation gains, 5 and 3 instead of 1.
 */
using UnityEngine;

public class DraggableBuff : Draggable {

    public Color color = Color.white;

    public override Color GetDragLineColor() {
        return color;
    }

    protected override float GetTorquePMod() {
        return 5f;
    }

    protected override float GetTorqueDMod() {
        return 3f;
    }

}
