// Stand-in for the engine's UI controls: Selectable (interactable, hover and press state), Button
// (onClick on a left click when active, enabled and interactable, CanvasGroups above allowing) and
// Slider (value clamped to [minValue, maxValue], rounded with wholeNumbers, onValueChanged on change).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }

        public virtual bool IsActive() { return isActiveAndEnabled; }
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.ChainAllows(gameObject, false); }

        public virtual void OnPointerDown(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false;
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
    }

    /// <summary>
    /// Submit from keyboard or gamepad does not click in this stub: it lacks Unity's
    /// ISubmitHandler, so onClick fires only on a left pointer click.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>
    /// This stub has no drag handlers, unlike Unity's Slider, so pointer drags never move it and
    /// the value changes only when set in code.
    /// </summary>
    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers = false;
        [SerializeField] float m_Value = 0f;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        void Set(float input) {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
