/*
 * Tracks which Draggable each touch holds. Each frame it drops entries whose touch has ended.
 * Then, when a local ship exists, the game is unpaused and more than 0.1 s have elapsed, it starts
 * drags for touches that just began over a draggable collider. Finally it drops entries whose
 * draggable has been destroyed. The Draggable releases itself on a dead touch; this map only
 * records ownership, and isDraggingAnything reports whether it is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DraggingController : MonoBehaviour {

    Dictionary<PersistentTouch, Draggable> partsDragging = new Dictionary<PersistentTouch, Draggable>();

    public bool isDraggingAnything {
        get {
            return partsDragging.Count > 0;
        }
    }

    void Start() {

    }

    void Update() {
        UpdateReleasing();

        if (Ship.local == null)
            return;

        if (Time.time > 0.1f && !PauseController.paused)
            DetectNewDrags();

        this.UpdateDragging();
    }

    private void UpdateReleasing() {
        // Ended touches are collected first and removed afterwards, because removing from a
        // Dictionary while enumerating it throws.
        LinkedList<PersistentTouch> releaseThese = new LinkedList<PersistentTouch>();

        foreach (KeyValuePair<PersistentTouch, Draggable> kv in partsDragging) {
            PersistentTouch pTouch = kv.Key;

            if (!pTouch.alive) {
                releaseThese.AddLast(pTouch);
                continue;
            }
        }

        foreach (PersistentTouch pTouch in releaseThese) {
            partsDragging.Remove(pTouch);
        }
    }

    private void DetectNewDrags() {
        PersistentTouch[] touches = InputAbstraction.GetPersistentTouches();

        foreach (PersistentTouch pTouch in touches) {
            if (pTouch.phase == TouchPhase.Began) {
                if (!partsDragging.ContainsKey(pTouch)) {
                    Vector3 world = pTouch.worldPosition;

                    // A zero-direction ray acts as a point query, returning every collider under
                    // the touch.
                    RaycastHit2D[] hits = Physics2D.RaycastAll(world, Vector2.zero);

                    float minimumDist = float.PositiveInfinity;
                    Draggable minimumDraggable = null;

                    foreach (RaycastHit2D hit in hits) {
                        // Among the hits, the draggable whose collider bounds center is nearest
                        // the touch wins; e.g. a collider centered 0.2 away beats one centered 3
                        // away.
                        float worldDist = Vector3.Distance(hit.collider.bounds.center, world);
                        if (worldDist < minimumDist) {
                            Collider2D col = hit.collider;

                            if (col.GetComponent<Forcefield>()) // forcefields are handled specially
                                continue;
                            
                            // Walks up from the collider to the first enabled Draggable, so
                            // touching a child collider drags its owner.
                            for (Transform trans = col.transform; trans != null; trans = trans.parent) {
                                Draggable draggable = trans.GetComponent<Draggable>();
                                if (draggable != null && draggable.enabled) {
                                    minimumDist = worldDist;
                                    minimumDraggable = draggable;
                                    break;
                                }
                            }
                        }
                    }

                    if (minimumDraggable != null) {
                        HandleNewDraggable(pTouch, minimumDraggable);
                    }
                }
            }
        }
    }

    private void UpdateDragging() {
        LinkedList<PersistentTouch> cleanup = new LinkedList<PersistentTouch>();

        foreach (KeyValuePair<PersistentTouch, Draggable> kv in partsDragging) {
            PersistentTouch pTouch = kv.Key;
            
            Draggable draggable = kv.Value;

            // Unity's overloaded == treats destroyed objects as null, so this catches draggables
            // destroyed while held.
            if (draggable == null || draggable.gameObject == null) {
                cleanup.AddLast(pTouch);
                continue;
            }
        }

        foreach (PersistentTouch pTouch in cleanup) {
            partsDragging.Remove(pTouch);
        }
    }

    private void HandleNewDraggable(PersistentTouch pTouch, Draggable draggable) {
        partsDragging.Add(pTouch, draggable);

        draggable.BeginDragging(pTouch);

        return;
    }

    public void ReleaseAllParts() {
        // Iterates a copy and releases only DraggablePart entries. Their touches stay in the map
        // until the touch itself ends.
        Dictionary<PersistentTouch, Draggable> copy = new Dictionary<PersistentTouch, Draggable>(partsDragging);
        foreach(KeyValuePair<PersistentTouch, Draggable> pair in copy) {
            Draggable draggable = pair.Value;

            if (draggable is DraggablePart)
                draggable.Release();
        }
    }
}
