// Stand-in for the maker's framework: FSG.Log.FSGDebug, console logging that keeps the recent lines for log submission.
using System.Collections.Generic;
using UnityEngine;

namespace FSG.Log
{
    public static class FSGDebug
    {
        private const int MAX_LINES = 1000;
        private static readonly List<string> _lines = new List<string>();

        /// <summary>The last lines logged through FSGDebug, oldest first.</summary>
        public static string[] Lines
        {
            get { lock (_lines) { return _lines.ToArray(); } }
        }

        public static void Log(string message) { Keep("", message); Debug.Log(message); }
        public static void LogWarning(string message) { Keep("Warning: ", message); Debug.LogWarning(message); }
        public static void LogError(string message) { Keep("Error: ", message); Debug.LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(Format(format, args)); }

        // A message passed without arguments is logged as it is, braces and all.
        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        private static void Keep(string prefix, string message)
        {
            lock (_lines)
            {
                _lines.Add(prefix + message);
                if (_lines.Count > MAX_LINES)
                {
                    _lines.RemoveAt(0);
                }
            }
        }
    }
}
