// Stand-in for Unity's Debug: log lines go to StubEngine.LogSink, errors also to StubEngine.Errors (engine stand-in, stubs/UnityEngine).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        /// <summary>
        /// Lines are dropped while LogSink is null; Unity's console always keeps them.
        /// </summary>
        static void Write(string line) => StubEngine.LogSink?.Invoke(line);

        static void Error(string message)
        {
            StubEngine.Errors.Add(message);
            Write("Error: " + message);
        }

        public static void Log(object message) => Write(Text(message));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Error(Text(message));
        public static void LogErrorFormat(string format, params object[] args) => Error(string.Format(format, args));
        public static void LogException(Exception exception) => Error(exception.ToString());
    }
}
