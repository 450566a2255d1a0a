/*
 * Gives the game one touch API. On devices it passes Input.touches through. In the editor it
 * builds a single finger-0 touch from the left mouse button. Main drives it: Initialize seeds the
 * mouse position, and LateUpdate is called once per frame to compute mouseDelta and refresh a
 * table of PersistentTouch objects keyed by finger ID. Each PersistentTouch is one object for a
 * finger's whole contact, with its own persistentID, and its sourceTouch is overwritten each
 * frame. Callers can therefore keep one across frames and watch alive turn false. Setting
 * blockTouch also shows or hides a blocker object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputAbstraction : MonoBehaviour {
    private static bool _blockTouch = false;
    private static Vector2 mousePos = Vector2.zero;
    public static Vector2 mouseDelta = Vector2.zero;

    private static GameObject touchBlockerS;
    public GameObject touchBlocker;

    void Start() {
        // Copies the inspector reference into the static field, so the static blockTouch setter
        // works only after some instance's Start has run.
        touchBlockerS = touchBlocker;
    }

    public static bool blockTouch {
        get {
            return _blockTouch;
        }
        set {
            _blockTouch = value;
            if (touchBlockerS != null) {
                touchBlockerS.SetActive(_blockTouch);
            }
            else Debug.Log("Can't block touch! Null touch blocker");
        }
    }

    public static void Initialize() {
        mousePos = Input.mousePosition;
    }

    public static void LateUpdate() {
        // Delta is taken against the previous call's position. Example: last 100,100 and now
        // 103,98 gives 3,-2. mousePos is then updated for GetTouches below.
        mouseDelta = (Vector2)Input.mousePosition - mousePos;
        mousePos = Input.mousePosition;
        UpdatePersistentTouchDetection();
    }

    public static Touch[] GetTouches() {
        if (!Application.isEditor) return Input.touches;

        // Down and Up are included alongside held, so the press and release frames also produce a
        // touch.
        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
            Touch touch;
            touch = new Touch();
            touch.deltaPosition = mouseDelta;
            touch.deltaTime = Time.deltaTime;
            touch.fingerId = 0;

            if (Input.GetMouseButtonDown(0)) {
                touch.phase = TouchPhase.Began;
            }
            else if (Input.GetMouseButtonUp(0)) {
                touch.phase = TouchPhase.Ended;
            }
            else {
                // A held button reports Moved only when the mouse moved since the last LateUpdate,
                // otherwise Stationary.
                touch.phase = mouseDelta.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
            }
            touch.position = mousePos;
            touch.rawPosition = mousePos;

            return new Touch[] { touch };
        }
        else {
            return new Touch[] { };
        }
    }

    public static Touch GetTouchByID(int id) {
        Touch[] touches = GetTouches();
        foreach(Touch t in touches) {
            if (t.fingerId == id) return t;
        }

        // With no matching finger, returns default(Touch), an all-default struct.
        return default(Touch);
    }



    /// <summary>
    /// Keyed by fingerId, holding the PersistentTouch for each finger currently down.
    /// </summary>
    private static Dictionary<int, PersistentTouch> alivePersistentTouches = new Dictionary<int, PersistentTouch>();

    private static void UpdatePersistentTouchDetection() {
        Touch[] currentTouches = GetTouches();
        HashSet<int> aliveTouchFingerIDs = new HashSet<int>();

        foreach (Touch currentTouch in currentTouches) {
            bool isEnding = currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled;
            if (alivePersistentTouches.ContainsKey(currentTouch.fingerId)) {
                // Replacing sourceTouch keeps the same object and persistentID for the finger, so
                // references handed out earlier see the new data.
                alivePersistentTouches[currentTouch.fingerId].sourceTouch = currentTouch;
                if (isEnding) {
                    // An ending touch is removed, but its object already holds the Ended or
                    // Canceled phase, so its alive reads false.
                    alivePersistentTouches.Remove(currentTouch.fingerId);
                }
                else {
                    aliveTouchFingerIDs.Add(currentTouch.fingerId);
                }
            }
            else {
                if (!isEnding) { // won't happen in sequential periods
                    PersistentTouch thisTouch = new PersistentTouch(currentTouch);
                    thisTouch.sourceTouch = currentTouch;
                    alivePersistentTouches.Add(currentTouch.fingerId, thisTouch);
                    aliveTouchFingerIDs.Add(currentTouch.fingerId);
                }
            }
        }

        LinkedList<int> touchesToRemove = new LinkedList<int>();

        // Any tracked finger absent from this frame's touches is forced to Ended. Keys are
        // collected first because a Dictionary cannot be changed while its Keys are enumerated.
        foreach (var key in alivePersistentTouches.Keys) if (!aliveTouchFingerIDs.Contains(key)) {
            PersistentTouch touchThatEnded = alivePersistentTouches[key];
            touchThatEnded.sourceTouch.phase = TouchPhase.Ended;
            touchesToRemove.AddLast(key);
        }

        foreach (var key in touchesToRemove) alivePersistentTouches.Remove(key);
    }

    public static PersistentTouch[] GetPersistentTouches() {
        // Returns a fresh array copy, so callers may iterate it while the table changes.
        PersistentTouch[] result = new PersistentTouch[alivePersistentTouches.Values.Count];
        alivePersistentTouches.Values.CopyTo(result, 0);
        return result;
    }
}

public class PersistentTouch {
    public Touch sourceTouch;
    public readonly int persistentID;
    private static int nextID = 0;


    public PersistentTouch(Touch touch) {
        sourceTouch = touch;
        // nextID is static and only increments, so each PersistentTouch gets a distinct ID, even
        // when a finger ID is reused.
        persistentID = nextID++;
    }

    public bool alive {
        get {
            return sourceTouch.phase != TouchPhase.Ended && sourceTouch.phase != TouchPhase.Canceled;
        }
    }

    public Vector2 worldPosition {
        get {
            return Camera.main.ScreenToWorldPoint(sourceTouch.position);
        }
    }

    public float altitudeAngle {
        get { return sourceTouch.altitudeAngle; }
    }

    public float azimuthAngle {
        get { return sourceTouch.azimuthAngle; }
    }

    public Vector2 deltaPosition {
        get { return sourceTouch.deltaPosition; }
    }

    public float deltaTime {
        get { return sourceTouch.deltaTime; }
    }

    public int fingerId {
        get { return sourceTouch.fingerId; }
    }

    public float maximumPossiblePressure {
        get { return sourceTouch.maximumPossiblePressure; }
    }

    public TouchPhase phase {
        get { return sourceTouch.phase; }
    }

    public Vector2 position {
        get { return sourceTouch.position; }
    }

    public float pressure {
        get { return sourceTouch.pressure; }
    }

    public float radius {
        get { return sourceTouch.radius; }
    }

    public float radiusVariance {
        get { return sourceTouch.radiusVariance; }
    }

    public Vector2 rawPosition {
        get { return sourceTouch.rawPosition; }
    }

    public int tapCount {
        get { return sourceTouch.tapCount; }
    }

    public TouchType type {
        get { return sourceTouch.type; }
    }

    /// <summary>
    /// Hashing on persistentID ties the hash to the object's identity, not to the changing touch
    /// data.
    /// </summary>
    public override int GetHashCode() {
        return persistentID.GetHashCode();
    }

    public override bool Equals(object obj) {
        if (obj == null) return !alive;
        if (System.Object.ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != typeof(PersistentTouch)) return false;
        PersistentTouch other = (PersistentTouch)obj;
        return other == this;
    }
}
