// Small builders the scenes are made of: objects, UI elements placed in screen pixels on a canvas,
// buttons with their listeners, pointer-event wiring and prefabs built in code.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost {
    /// <summary>
    /// Builds the pieces that scenes are assembled from. Obj and Sprite make world objects at a
    /// local position. Ui makes RectTransform objects placed by anchored position and size, and
    /// Img, Label, Btn, Hold and Slide each add components on top of a Ui object. Canvas is a Ui
    /// object centred on the screen and sized to it, so children placed with Ui use pixel offsets
    /// from the screen centre. On attaches pointer-event callbacks through one EventTrigger per
    /// object, and Hover and Hold rely on it.
    /// </summary>
    static class SceneKit {
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0) {
            GameObject go = new GameObject(name);
            // SetParent with false keeps local values rather than world ones, so the localPosition
            // set next is relative to the parent. Without a parent it is the world position.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static GameObject Sprite(string name, Transform parent = null, float x = 0, float y = 0) {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        /// <summary>The screen-space canvas: its children's positions are screen pixels around its centre.</summary>
        public static Transform Canvas(string name = "Canvas") {
            // The centre is half the screen size and the size is the full screen. For 1280 by 720,
            // the canvas sits at (640, 360) and measures 1280 by 720.
            return Ui(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height).transform;
        }

        public static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, bool active = true) {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(w, h);
            // With active false the object is built hidden, and scripts show it later; children
            // can still be added to it while hidden.
            go.SetActive(active);
            return go;
        }

        public static Image Img(string name, Transform parent, float x, float y, float w, float h, Color color) {
            Image image = Ui(name, parent, x, y, w, h).AddComponent<Image>();
            image.color = color;
            return image;
        }

        public static Text Label(string name, Transform parent, float x, float y, float w, float h, string text) {
            Text label = Ui(name, parent, x, y, w, h).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Button Btn(string name, Transform parent, float x, float y, float w, float h, string text, params UnityAction[] onClick) {
            // The button gets its own Image and a child label named Text of the same size.
            // Listeners are added in the order given, and a UnityEvent calls them in that order,
            // so a state change runs before the click sound that follows it.
            GameObject go = Ui(name, parent, x, y, w, h);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Label("Text", go.transform, 0, 0, w, h, text);
            foreach (UnityAction action in onClick) button.onClick.AddListener(action);
            return button;
        }

        public static void On(GameObject go, EventTriggerType type, UnityAction action) {
            // Reuses the object's EventTrigger if it has one, so repeated calls add entries to a
            // single component. The event data is ignored, and the action takes no arguments.
            EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }

        /// <summary>A button's hover background, faded in while the pointer is over the button.</summary>
        public static UIHoverBackground Hover(GameObject button) {
            // The background matches the button's size at 30% white. It is moved to the first
            // sibling so it draws beneath the button's label. Pointer enter and exit on the button
            // begin and end the hover.
            Vector2 size = ((RectTransform)button.transform).sizeDelta;
            Image background = Img("Hover", button.transform, 0, 0, size.x, size.y, new Color(1, 1, 1, 0.3f));
            background.transform.SetAsFirstSibling();
            UIHoverBackground hover = button.AddComponent<UIHoverBackground>();
            hover.backgroundObject = background.gameObject;
            On(button, EventTriggerType.PointerEnter, hover.HoverBegin);
            On(button, EventTriggerType.PointerExit, hover.HoverEnd);
            return hover;
        }

        /// <summary>A pressable on-screen control: held while the pointer is down on it.</summary>
        public static CallbackButton Hold(string name, Transform parent, float x, float y, float size) {
            // A square of the given size at 30% white. Pointer down calls Press and pointer up
            // calls Release on its CallbackButton.
            GameObject go = Img(name, parent, x, y, size, size, new Color(1, 1, 1, 0.3f)).gameObject;
            CallbackButton button = go.AddComponent<CallbackButton>();
            On(go, EventTriggerType.PointerDown, button.Press);
            On(go, EventTriggerType.PointerUp, button.Release);
            return button;
        }

        public static Slider Slide(string name, Transform parent, float x, float y, UnityAction onChanged) {
            // Every slider is 300 by 30. The new value is discarded, so the callback receives
            // nothing and has to read the slider itself.
            Slider slider = Ui(name, parent, x, y, 300, 30).AddComponent<Slider>();
            slider.onValueChanged.AddListener(value => onChanged());
            return slider;
        }

        /// <summary>
        /// The shader is looked up by name.
        /// </summary>
        public static Material Mat(string shader) { return new Material(Shader.Find(shader)); }
    }
}
