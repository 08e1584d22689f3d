// Stands in for the Unity engine's UnityEngine.Debug (the console log): it prints.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogErrorFormat(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }
    }
}
