// Stand-in for the engine's UnityEvent: runtime listeners (delegates) called in the order they were
// added. A listener that throws is logged with Debug.LogException and the next one still runs.
// Listeners are not serialised, so a cloned object starts with none, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) listeners.Add(call); }

        internal void InvokeAll(Action<Delegate> call) {
            foreach (Delegate d in listeners.ToArray()) {
                try { call(d); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
