// Stand-in for the engine's log: messages go to standard output; errors and exceptions are
// counted so that a run can tell whether anything failed.
using System;

namespace UnityEngine {
    public static class Debug {
        public static int errorCount { get; private set; }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { errorCount++; Console.Out.WriteLine("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { errorCount++; Console.Out.WriteLine("Exception: " + exception); }
    }
}
