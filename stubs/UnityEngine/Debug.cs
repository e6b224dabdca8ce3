// Stand-in for the Unity engine: Debug, writing to the console.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }
}
