// Stand-in for the engine's Java interface proxy: Invoke plays Java calling back, reaching the proxy's C# method of that name (private ones too) by reflection.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
    public class AndroidJavaProxy {
        /// <summary>
        /// Holds the interface name as a string, where Unity keeps an AndroidJavaClass for it.
        /// </summary>
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

        public virtual object Invoke(string methodName, object[] args) {
            if (args == null) args = new object[0];
            for (Type t = GetType(); t != null && t != typeof(AndroidJavaProxy); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != methodName) continue;
                    object[] converted = Fit(m.GetParameters(), args);
                    if (converted == null) continue;
                    try {
                        return m.Invoke(this, converted);
                    } catch (TargetInvocationException e) {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException("No such proxy method: " + GetType().Name + "." + methodName + " with " + args.Length + " arguments (" + javaInterface + ")");
        }

        static object[] Fit(ParameterInfo[] parameters, object[] args) {
            if (parameters.Length != args.Length) return null;
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++) {
                Type p = parameters[i].ParameterType;
                object a = args[i];
                if (a == null) {
                    if (p.IsValueType) return null;
                } else if (!p.IsInstanceOfType(a)) {
                    if (!p.IsPrimitive || !(a is IConvertible)) return null;
                    try { a = Convert.ChangeType(a, p); } catch (Exception) { return null; }
                }
                result[i] = a;
            }
            return result;
        }
    }
}
