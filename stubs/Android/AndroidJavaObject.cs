// Stand-in for the engine's Java bridge objects and classes: there is no Java, so each object records the calls made on it and answers with a new stand-in object, a new number each time (1, 2, 3 ..., as the IDs Java hands out), or the type's default.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AndroidJavaObject : IDisposable {
        static readonly Dictionary<string, Dictionary<string, object>> staticFields = new Dictionary<string, Dictionary<string, object>>();
        public static readonly List<AndroidJavaObject> instances = new List<AndroidJavaObject>();
        static long lastNumber;

        readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        public readonly string className;
        public readonly object[] constructorArgs;
        public readonly List<string> calls = new List<string>();
        public readonly List<object[]> callArgs = new List<object[]>();
        public bool disposed { get; private set; }

        public AndroidJavaObject(string className, params object[] args) {
            this.className = className;
            constructorArgs = args ?? new object[0];
            lock (instances) instances.Add(this);
        }

        void Record(string name, object[] args) {
            calls.Add(name);
            callArgs.Add(args ?? new object[0]);
        }

        static T Answer<T>() {
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass("java.lang.Object");
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            TypeCode code = Type.GetTypeCode(typeof(T));
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal && !typeof(T).IsEnum) return (T)Convert.ChangeType(++lastNumber, typeof(T));
            return default(T);
        }

        static T Read<T>(Dictionary<string, object> store, string name) {
            if (store == null || !store.TryGetValue(name, out object value)) return Answer<T>();
            return value is T t ? t : default(T);
        }

        Dictionary<string, object> Statics(bool create) {
            lock (staticFields) {
                if (!staticFields.TryGetValue(className ?? "", out Dictionary<string, object> store) && create) {
                    store = new Dictionary<string, object>();
                    staticFields[className ?? ""] = store;
                }
                return store;
            }
        }

        /// <summary>
        /// Any method name is accepted and only recorded, where Unity throws an
        /// AndroidJavaException if Java has no such method.
        /// </summary>
        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(); }

        /// <summary>
        /// A field that was never set answers as a call does, where Unity reads the Java field.
        /// </summary>
        public T Get<T>(string fieldName) { Record(fieldName, null); return Read<T>(fields, fieldName); }
        public void Set<T>(string fieldName, T val) { Record(fieldName, new object[] { val }); fields[fieldName] = val; }
        public T GetStatic<T>(string fieldName) { Record(fieldName, null); return Read<T>(Statics(false), fieldName); }
        public void SetStatic<T>(string fieldName, T val) { Record(fieldName, new object[] { val }); Statics(true)[fieldName] = val; }

        /// <summary>
        /// Only sets the flag; Unity's Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { disposed = true; }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
