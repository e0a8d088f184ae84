// Stand-in for Unity's Debug: log messages go to the console (warnings and errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed false here; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Console.Out.WriteLine(message ?? "Null");
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
