// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Writes to the console: logs to standard output, warnings, errors and exceptions to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Write(Console.Out, "Log", message, null);

        public static void Log(object message, Object context) => Write(Console.Out, "Log", message, context);

        public static void LogWarning(object message) => Write(Console.Error, "Warning", message, null);

        public static void LogWarning(object message, Object context) => Write(Console.Error, "Warning", message, context);

        public static void LogError(object message) => Write(Console.Error, "Error", message, null);

        public static void LogError(object message, Object context) => Write(Console.Error, "Error", message, context);

        public static void LogException(Exception exception) => Write(Console.Error, "Exception", exception, null);

        public static void LogException(Exception exception, Object context) => Write(Console.Error, "Exception", exception, context);

        private static void Write(TextWriter writer, string kind, object message, Object context)
        {
            var line = $"[{kind}] {message}";

            if (context is not null)
            {
                line += $" (context: {context})";
            }

            writer.WriteLine(line);
        }
    }
}
