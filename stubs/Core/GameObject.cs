// Stand-in for the engine's GameObject: components, active state, tag, layer and the tag queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool isAsset;
        internal bool keepOnLoad;
        internal bool awoken;
        bool activeSelfValue = true;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0) {
            foreach (Type type in components) if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool asset, bool rectTransform) {
            this.name = name;
            isAsset = asset;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            Attach(t);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and stored here, unlike Unity, which throws a UnityException when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value; } }
        public bool CompareTag(string tag) { return tagValue == tag; }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = m_Transform; t != null; t = t.parentInternal) {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value) {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            Engine.OnActiveChanged(this, wasActive);
        }

        internal void SetActiveQuiet(bool value) { activeSelfValue = value; }

        internal void Attach(Component c) {
            c.m_GameObject = this;
            if (c is Transform t) m_Transform = t;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true)) {
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list) {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T tc) list.Add(tc);
            foreach (Transform child in t.children) Collect(child, includeInactive, list);
        }
        /// <summary>
        /// Parents on inactive GameObjects are searched here too, unlike Unity, whose
        /// GetComponentInParent without includeInactive returns only components on active
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>() {
            for (Transform t = m_Transform; t != null; t = t.parentInternal) {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && !(found is Object o && o == null)) return found;
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag) {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            if (!LayerMask.IsTag(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects()) {
                if (go.tagValue == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }
    }
}
