// Stand-in for the engine's event system: the EventSystem behaviour (EventSystem.current) and
// PointerEvents, through which the host plays the pointer on a chosen target object:
//   PointerEvents.Down(target)  - press: OnPointerDown bubbles from target to the first object above
//                                 with a handler; the press is remembered.
//   PointerEvents.Up(target)    - release: OnPointerUp goes to the object that took the press (with no
//                                 press held, it bubbles from target); then, if the click handler
//                                 found from target is the one found at the press, OnPointerClick.
//   PointerEvents.Click(target) - a tap: Down(target) then Up(target), so down, up, click.
//   PointerEvents.Enter(target) - the pointer moves onto target: hovered objects that are not target
//                                 or above it get OnPointerExit, then target and each object above it
//                                 not yet hovered get OnPointerEnter (each object, not only the first).
//   PointerEvents.Exit(target)  - the pointer leaves target for empty space: if target or anything
//                                 below it is hovered, every hovered object gets OnPointerExit.
// Each returns whether some handler received its event (Click: whether a click handler did).
// Bubbling stops at the first object that has
// an enabled component implementing the handler; every such component there receives it. Nothing
// reaches an object that is inactive in the hierarchy, and a target that is inactive or under a
// CanvasGroup with blocksRaycasts off is not hit at all. The event data is a left-button pointer
// (id -1) at the target's screen point. A handler that throws is logged and the rest still run.
// An EventSystem in the scene is not required for delivery.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
    public class EventSystem : MonoBehaviour {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { if (value == null) return; systems.Remove(value); systems.Insert(0, value); }
        }

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() { systems.Remove(this); }
    }

    public static class PointerEvents {
        static PointerEventData data;
        static GameObject clickCandidate;

        static PointerEventData Data() {
            if (data == null) data = new PointerEventData(EventSystem.current);
            data.hovered.RemoveAll(go => go == null);
            return data;
        }

        public static bool Down(GameObject target) {
            if (!Hittable(target)) return false;
            PointerEventData e = Data();
            e.position = e.pressPosition = ScreenPoint(target);
            e.eligibleForClick = true;
            clickCandidate = HandlerObject<IPointerClickHandler>(target);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, e, (h, d) => h.OnPointerDown(d));
            e.pointerPress = pressed ?? clickCandidate;
            return pressed != null;
        }

        public static bool Up(GameObject target) { return Release(target, out bool clicked); }

        public static bool Click(GameObject target) {
            if (!Hittable(target)) return false;
            Down(target);
            Release(target, out bool clicked);
            return clicked;
        }

        static bool Release(GameObject target, out bool clicked) {
            clicked = false;
            if (target == null || !target) return false;
            PointerEventData e = Data();
            e.position = ScreenPoint(target);
            bool delivered;
            if (e.eligibleForClick) {
                GameObject pressed = e.pointerPress, candidate = clickCandidate;
                delivered = pressed != null && Execute<IPointerUpHandler>(pressed, e, (h, d) => h.OnPointerUp(d));
                if (candidate != null && Hittable(target) && HandlerObject<IPointerClickHandler>(target) == candidate) {
                    e.clickCount = 1;
                    e.clickTime = Time.unscaledTime;
                    clicked = Execute<IPointerClickHandler>(candidate, e, (h, d) => h.OnPointerClick(d));
                }
            } else {
                delivered = Hittable(target) && ExecuteHierarchy<IPointerUpHandler>(target, e, (h, d) => h.OnPointerUp(d)) != null;
            }
            e.eligibleForClick = false;
            e.pointerPress = null;
            clickCandidate = null;
            return delivered;
        }

        public static bool Enter(GameObject target) {
            if (!Hittable(target)) return false;
            PointerEventData e = Data();
            e.position = ScreenPoint(target);
            List<GameObject> chain = Chain(target);
            foreach (GameObject old in DeepestFirst(e.hovered)) {
                if (chain.Contains(old)) continue;
                e.hovered.Remove(old);
                Execute<IPointerExitHandler>(old, e, (h, d) => h.OnPointerExit(d));
            }
            bool delivered = false;
            e.pointerEnter = target;
            foreach (GameObject go in chain) {
                if (e.hovered.Contains(go)) continue;
                e.hovered.Add(go);
                delivered |= Execute<IPointerEnterHandler>(go, e, (h, d) => h.OnPointerEnter(d));
            }
            return delivered;
        }

        public static bool Exit(GameObject target) {
            if (target == null || !target) return false;
            PointerEventData e = Data();
            bool touched = false;
            foreach (GameObject go in e.hovered) {
                for (Transform t = go.transform; t != null; t = t.parent) if (t.gameObject == target) touched = true;
            }
            if (!touched) return false;
            e.position = ScreenPoint(target);
            bool delivered = false;
            List<GameObject> hovered = DeepestFirst(e.hovered);
            e.hovered.Clear();
            e.pointerEnter = null;
            foreach (GameObject go in hovered) delivered |= Execute<IPointerExitHandler>(go, e, (h, d) => h.OnPointerExit(d));
            return delivered;
        }

        // ---- delivery ----

        static bool Hittable(GameObject target) {
            return target != null && target.activeInHierarchy && CanvasGroup.ChainAllows(target, true);
        }

        static List<GameObject> Chain(GameObject target) {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        static List<GameObject> DeepestFirst(List<GameObject> list) {
            return list.OrderByDescending(go => Chain(go).Count).ToList();
        }

        static Vector2 ScreenPoint(GameObject target) {
            Vector3 p = target.transform.position;
            if (!(target.transform is RectTransform)) {
                Camera cam = Camera.main;
                if (cam != null) p = cam.WorldToScreenPoint(p);
            }
            return new Vector2(p.x, p.y);
        }

        static bool Receives(Component c) {
            if (c == null) return false;
            return c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy;
        }

        static List<T> Handlers<T>(GameObject go) where T : class {
            List<T> list = new List<T>();
            if (go == null || !go || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>()) {
                if (c is T h && Receives(c)) list.Add(h);
            }
            return list;
        }

        static GameObject HandlerObject<T>(GameObject target) where T : class {
            for (Transform t = target.transform; t != null; t = t.parent) {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        static bool Execute<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class {
            List<T> handlers = Handlers<T>(go);
            foreach (T h in handlers) {
                if (!Receives(h as Component)) continue;
                try { call(h, e); } catch (Exception ex) { Debug.LogException(ex); }
            }
            return handlers.Count > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject target, PointerEventData e, Action<T, PointerEventData> call) where T : class {
            GameObject go = HandlerObject<T>(target);
            if (go != null) Execute(go, e, call);
            return go;
        }
    }
}
