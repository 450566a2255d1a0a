// Stand-in for the engine's EventTrigger: a list of entries, each an event type with a callback;
// on a pointer event (enter, exit, down, up, click) every entry of that type is invoked in order.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems {
    public enum EventTriggerType {
        PointerEnter = 0, PointerExit = 1, Drag = 2, Drop = 3, PointerDown = 4, PointerUp = 5, PointerClick = 6, Select = 7, Deselect = 8,
        Scroll = 9, UpdateSelected = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    /// <summary>
    /// Only the five pointer handlers exist here, so entries for Drag, Drop, Scroll, Select, Submit
    /// and the other types never fire, unlike Unity's EventTrigger, which handles all of them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData) {
            foreach (Entry entry in triggers.ToArray()) {
                if (entry != null && entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}
