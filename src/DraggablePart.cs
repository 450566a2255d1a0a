/*
 * Drags ship parts and docks them onto the local ship. Starting a drag unmounts a part that sits
 * on a ship. While the part is held, or after release as long as links keep being found for up to
 * one second, each joint of the part within 0.5 units of a ship joint is torqued and pulled toward
 * it, with a flickering link line drawn. When a link exists and the part sits near a whole
 * ship-grid cell and angle, it tries to mount there, plays a connect sound and releases. Drag
 * points are the part's joint positions, built at Start.
 */
using UnityEngine;

public class DraggablePart : Draggable {

    private const float JOINT_MAX_DIST = 0.5f;
    private const float JOINT_MAX_DIST_SQ = JOINT_MAX_DIST * JOINT_MAX_DIST;
    private const float JOINT_ACCEL = 20f;
    private const float JOINT_ACCEL_FLIPPED = 0f;
    private const float JOINT_THICKNESS = 0.05f;

    private const float SNAP_MAX_DIST = 0.05f;
    private const float SNAP_MAX_DEGREES = 1f;

    private const float JOINT_MAX_TIME = 1f;

    public bool draggedOffShip = false;
    public bool hasAConnection = false;

    public override void Start() {
        GenerateLocalDragPoints();
    }

    private void GenerateLocalDragPoints() {
        PartBase partBase = GetComponent<PartBase>();

        bool[] joints = partBase.GetJoints();

        Vector2[] jointLocations = new Vector2[joints.Length];
        int count = 0;
        // Compacts the joint flags into the positions of present joints; e.g. flags
        // {true,false,true,false} give two points, jointPosVectors[0] and [2].
        for (int i = 0; i < joints.Length; i++) {
            bool hasJoint = joints[i];
            if (hasJoint) {
                jointLocations[count++] = PartBase.jointPosVectors[i];
            }
        }

        localDragPoints = new Vector2[count];
        System.Array.Copy(jointLocations, localDragPoints, count);
    }

    public override void BeginDragging(PersistentTouch pTouch) {
        base.BeginDragging(pTouch);
        
        // A part whose transform is not its own root is mounted. The flag keeps it from snapping
        // back while it is still held.
        bool wasOnShip = transform != transform.root;

        draggedOffShip = wasOnShip;

        if (wasOnShip) {
            GameObject ship = transform.root.gameObject;
            Ship shipScript = ship.GetComponent<Ship>();
            shipScript.UnmountPart(gameObject);
        }

        GetComponent<PartBase>().OnBeginDrag();
    }

    public override void Release() {
        base.Release();

        // One more connection pass at release can mount the part at once if it is already aligned.
        UpdateConnections();

        GetComponent<PartBase>().OnEndDrag();
    }

    public override void LateUpdate() {
        base.LateUpdate();

        if (pTouch != null || hasAConnection) {
            // After release, pulling continues only while the previous pass found a link and at
            // most JOINT_MAX_TIME seconds have passed; otherwise the flag is cleared.
            if (pTouch != null || timeSinceReleased <= JOINT_MAX_TIME) {
                UpdateConnections();
            } else {
                hasAConnection = false;
            }
        }
    }

    private void UpdateConnections() {
        float dt = Time.deltaTime;

        hasAConnection = false;

        // Only a free part, one that is its own root, is pulled; a mounted part leaves
        // hasAConnection false.
        if (transform.root != transform) {
            return;
        }

        if (Ship.local != null) {
            Ship ship = Ship.local;

            GameObject shipObject = ship.gameObject;

            Rigidbody2D body = GetComponent<Rigidbody2D>();

            PartBase partBase = GetComponent<PartBase>();

            bool[] joints = partBase.GetJoints();

            // Walks four joint slots, so GetJoints must return at least four flags.
            for (int i = 0; i < 4; i++) {
                var lines = new System.Collections.Generic.List<Vector3>();

                if (joints[i]) {
                    Vector2 thisJointLoc = transform.TransformPoint(PartBase.jointPosVectors[i] * 0.95f);
                    foreach (var kv in ship.joints) {
                        JointData thatJointData = kv.Key;
                        PartBase thatPart = kv.Value;
                        Vector2 thatJointLoc = shipObject.transform.TransformPoint(thatJointData.pos);
                        float distSq = (thisJointLoc - thatJointLoc).sqrMagnitude;
                        if (distSq < JOINT_MAX_DIST_SQ) {
                            lines.Add(thisJointLoc);
                            lines.Add(thatJointLoc);
                            hasAConnection = true;

                            Vector2 jointWorldDir = shipObject.transform.TransformDirection(PartBase.jointPosVectors[thatJointData.rot]);
                            float jointWorldAngle = Mathf.Atan2(jointWorldDir.y, jointWorldDir.x);
                            // The target rotation makes this joint face the ship joint: the ship
                            // joint's world angle, minus this joint's side angle i·90, plus 180.
                            // E.g. a ship joint facing 0° and joint 1 give 0 − 90 + 180 = 90°.
                            float idealRot = jointWorldAngle * Mathf.Rad2Deg - i * 90 + 180;
                            float angDiff = Util.FixEulerAng(idealRot - body.rotation);
                            Util.TorqueTo(body, idealRot, dt * 3);

                            Vector2 dragDir = thatJointLoc - thisJointLoc;
                            if (dragDir.magnitude > JOINT_MAX_DIST)
                                dragDir = dragDir.normalized * JOINT_MAX_DIST;

                            Vector2 accel;
                            // More than 90° from the target, the pull is scaled by
                            // JOINT_ACCEL_FLIPPED, which is zero, so only torque acts until the
                            // part has turned round.
                            if (Mathf.Abs(angDiff) > 90) {
                                accel = dragDir * JOINT_ACCEL_FLIPPED;
                            } else {
                                accel = dragDir * JOINT_ACCEL;
                            }
                            
                            // Multiplying by mass gives every part the same acceleration. Applying
                            // it at the joint also twists the part.
                            body.AddForceAtPosition(accel * body.mass, thisJointLoc);

                            MultiLineRenderer.DrawLine(thisJointLoc, thatJointLoc, JOINT_THICKNESS, partBase.ColorFlicker(), thatPart.ColorFlicker());
                        }
                    }
                }
            }

            if (hasAConnection) {
                // A part taken off the ship snaps only after release; a part dragged in free may
                // snap while still held.
                if (pTouch == null || !draggedOffShip) {
                    Vector2 localPos = shipObject.transform.InverseTransformPoint(transform.position);
                    float angle = transform.eulerAngles.z - shipObject.transform.eulerAngles.z;

                    // Grid test: local position (2.03, -0.98) at a relative angle of 90.4° passes
                    // all three limits and tries to mount at cell (2,-1).
                    if (Mathf.Abs(localPos.x - Mathf.Round(localPos.x)) < SNAP_MAX_DIST &&
                        Mathf.Abs(localPos.y - Mathf.Round(localPos.y)) < SNAP_MAX_DIST &&
                        Mathf.Abs(angle - Mathf.Round(angle)) < SNAP_MAX_DEGREES) {

                        if (ship.TryMountPart(
                            gameObject,
                            new Vector2i(
                                Mathf.RoundToInt(localPos.x),
                                Mathf.RoundToInt(localPos.y)
                            ),
                            PartBase.EulerToRot(angle))) {

                            Audio.PlayOnChannel(Util.PickRandomly(Audio.clipsConnect), true, Audio.channelConnect);
                            Release();
                            hasAConnection = false; // prevent various screw noises

                            return;
                        }
                    }
                }
            }
        }
    }

    public override Color GetDragLineColor() {
        return GetComponent<PartBase>().ColorSolid();
    }
}
