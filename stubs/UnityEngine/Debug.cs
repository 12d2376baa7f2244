// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // One line per message on the console (errors and exceptions on stderr); thread-safe.
    // Each message is also raised as Application.logMessageReceived.
    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message) { Write(LogType.Log, Text(message), string.Empty); }
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which links the logged message
        /// to that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), string.Empty); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), string.Empty); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogAssertion(object message) { Write(LogType.Assert, Text(message), string.Empty); }
        public static void LogAssertion(object message, Object context) { LogAssertion(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, exception.ToString());
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string condition, string stackTrace, string line = null)
        {
            lock (Gate)
            {
                switch (type)
                {
                    case LogType.Log: Console.Out.WriteLine(condition); break;
                    case LogType.Warning: Console.Out.WriteLine("Warning: " + condition); break;
                    case LogType.Error: Console.Error.WriteLine("Error: " + condition); break;
                    case LogType.Assert: Console.Error.WriteLine("Assert: " + condition); break;
                    default: Console.Error.WriteLine("Exception: " + line); break;
                }
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
