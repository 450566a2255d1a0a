// Stand-in for the engine's player loop, which the host program drives: the objects of the loaded
// scene, the messages sent to behaviours (found by name) and their order in a frame, coroutines,
// cloning for Instantiate, deferred destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        /// <summary>
        /// Each frame advances exactly this much unscaled time, however long the host takes, where
        /// Unity's frame lengths follow the real clock.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;
        static List<GameObject> built;
        internal static string pendingScene;
        internal static readonly List<AsyncOperation> pendingAsync = new List<AsyncOperation>();

        internal static IEnumerable<GameObject> SceneObjects() { return objects; }

        /// <summary>Root objects of the scene, those kept across loads included, in creation order.</summary>
        public static List<GameObject> Roots() {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in objects) if (go.transform.parentInternal == null) roots.Add(go);
            return roots;
        }

        internal static void Register(GameObject go) {
            objects.Add(go);
            if (built != null) built.Add(go);
        }

        // ---- messages ----

        static MethodInfo FindMessage(Type type, string name) {
            if (messageCache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        internal static void Send(Component c, string message, object arg = null) {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        static void Wake(GameObject go) {
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
        }

        static void WakeComponent(Component c) {
            if (!(c is Behaviour b) || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken) {
                b.awoken = true;
                Send(c, "Awake");
            }
            if (b.enabled && !c.destroyed) Send(c, "OnEnable");
        }

        static void WakeTree(Transform t) {
            if (!t.gameObject.activeSelf) return;
            Wake(t.gameObject);
            foreach (Transform child in t.children.ToArray()) WakeTree(child);
        }

        static void SleepTree(Transform t) {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components) {
                if (c is Behaviour b && b.enabled && b.awoken) Send(c, "OnDisable");
            }
            foreach (Transform child in t.children.ToArray()) SleepTree(child);
        }

        static bool Live(GameObject go) { return !go.isAsset && suspended == 0 && !go.destroyed; }

        internal static void OnComponentAdded(Component c) {
            if (Live(c.gameObject)) WakeComponent(c);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive) {
            if (!Live(go)) return;
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive) WakeTree(go.transform);
            else if (!isActive && wasActive) {
                go.SetActiveQuiet(true);
                SleepTree(go.transform);
                go.SetActiveQuiet(false);
            }
        }

        internal static void OnParentChanged(GameObject go, bool wasActive) {
            if (!Live(go)) return;
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive) WakeTree(go.transform);
        }

        internal static void OnEnabledChanged(Behaviour b) {
            if (!Live(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) WakeComponent(b);
            else if (b.awoken) Send(b, "OnDisable");
        }

        /// <summary>Sends a message to every active, enabled behaviour of the scene.</summary>
        public static void Broadcast(string message, object arg = null) {
            foreach (GameObject go in objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (c is Behaviour b && b.enabled && !c.destroyed) Send(c, message, arg);
                }
            }
        }

        static void StartPending() {
            foreach (GameObject go in objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (c is Behaviour b && !b.started && b.enabled && !c.destroyed) {
                        b.started = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        static void Update(string message) {
            foreach (GameObject go in objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (c is Behaviour b && b.started && b.enabled && !c.destroyed && go.activeInHierarchy) Send(c, message);
                }
            }
        }

        // ---- the frame ----

        /// <summary>Runs one frame of 1/60 s of unscaled time.</summary>
        public static void Frame() {
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            StartPending();
            while (Time.fixedTimeInternal + Time.fixedDeltaTime <= Time.timeInternal) {
                Time.BeginFixedStep();
                Update("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Physics.Step(Time.fixedDeltaTime);
                Time.EndFixedStep();
                StartPending();
            }
            Update("Update");
            StepCoroutines();
            Update("LateUpdate");
            // OnPostRender goes only to behaviours on Camera.main, and OnRenderObject below goes
            // to every started behaviour, each once a frame; Unity sends both per camera as each
            // camera renders.
            Camera cam = Camera.main;
            if (cam != null) {
                foreach (Component c in cam.gameObject.components.ToArray()) {
                    if (c is Behaviour b && b.enabled && b.started) Send(c, "OnPostRender");
                }
            }
            Update("OnRenderObject");
            AudioSource.AdvanceAll(FrameTime);
            EndOfFrame();
            Input.EndFrame();
        }

        static void EndOfFrame() {
            while (pendingDestroy.Count > 0) {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            // An operation whose activation is allowed loads its scene whole at the end of this
            // frame and is done at once, where Unity loads over several frames with progress
            // between.
            foreach (AsyncOperation op in pendingAsync.ToArray()) {
                if (op.allowSceneActivation) {
                    pendingAsync.Remove(op);
                    LoadScene(op.sceneName);
                    op.isDone = true;
                }
            }
            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>Unloads the scene (but what is kept across loads) and builds the named one.</summary>
        public static void LoadScene(string name) {
            if (!SceneManager.builders.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            foreach (GameObject root in Roots()) if (!root.keepOnLoad) DestroyNow(root);
            SceneManager.activeSceneName = name;
            built = new List<GameObject>();
            // While the builder runs, no Awake or OnEnable is sent; afterwards they go to the
            // created objects in creation order, an order Unity does not promise.
            suspended++;
            try {
                build();
            } finally {
                suspended--;
            }
            List<GameObject> created = built;
            built = null;
            foreach (GameObject go in created) if (!go.destroyed && !go.isAsset && go.activeInHierarchy) Wake(go);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co) {
            try {
                while (co.stack.Count > 0) {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    // Only a yielded IEnumerator runs as a nested step; anything else, such as a
                    // WaitForSeconds or another Coroutine, just resumes next frame, where Unity
                    // waits out that time or that coroutine.
                    if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                    return;
                }
            } catch (Exception e) {
                Debug.LogException(e);
            }
            co.finished = true;
            coroutines.Remove(co);
        }

        static void StepCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.finished) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                Step(co);
            }
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj) {
            if (obj == null || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj) {
            if (obj == null) return;
            if (obj is GameObject go) {
                Transform t = go.transform;
                if (t.parentInternal != null) t.parentInternal.children.Remove(t);
                t.parentInternal = null;
                DestroyTree(go, go.activeInHierarchy);
            } else if (obj is Component c) {
                if (c is Transform) throw new UnityException("Can't destroy Transform component");
                if (c is Behaviour b && b.awoken && !c.gameObject.isAsset) {
                    if (b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                    Send(c, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go, bool active) {
            active = active && go.activeSelf;
            foreach (Component c in go.components.ToArray()) {
                if (c is Behaviour b && b.awoken && !go.isAsset) {
                    if (active && b.enabled) Send(c, "OnDisable");
                    Send(c, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, active);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Takes an object built in code out of the scene and makes it a prefab asset, as a
        /// scene's reference to a project asset would be.</summary>
        public static GameObject MakePrefab(GameObject go) {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
            }
            return go;
        }

        internal static void KeepOnLoad(Object target) {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null) {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            suspended++;
            GameObject clone;
            try {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null) {
                    if (worldSpace && position == null) {
                        Vector3 p = source.transform.position; Quaternion r = source.transform.rotation;
                        t.SetParent(parent, false);
                        t.position = p; t.rotation = r;
                    } else {
                        t.SetParent(parent, false);
                    }
                }
                if (position != null) t.position = position.Value;
                if (rotation != null) t.rotation = rotation.Value;
            } finally {
                suspended--;
            }
            if (clone.activeInHierarchy) WakeTree(clone.transform);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject clone = new GameObject(source.name, false, source.transform is RectTransform);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActiveQuiet(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentInternal = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> SerializedFields(Type type) {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        static bool IsSimple(Type t) {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        /// <summary>
        /// Fields of user [Serializable] classes or structs, or arrays and lists of them, are
        /// skipped, so a clone keeps its defaults for them, where Unity's Instantiate copies them.
        /// </summary>
        static bool IsSerializable(Type t) {
            if (IsSimple(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSimple(t.GetElementType());
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSimple(t.GetGenericArguments()[0]);
        }

        static object Remap(object value, Dictionary<Object, Object> map) {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            return value;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in SerializedFields(from.GetType())) {
                object value = f.GetValue(from);
                if (value is Array array) {
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                    value = copy;
                } else if (value is IList list && value.GetType().IsGenericType) {
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Remap(item, map));
                    value = copy;
                } else {
                    value = Remap(value, map);
                }
                f.SetValue(to, value);
            }
        }
    }
}
