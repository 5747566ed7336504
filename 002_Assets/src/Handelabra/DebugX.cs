using System.Collections.Generic;
using UnityEngine;

namespace Handelabra
{
    /// <summary>
    /// Debug logging with levels, and "infrequent" logging that writes a message only when it differs from the last one under its key.
    /// </summary>
    public static class DebugX
    {
        public enum Level
        {
            Beta,
        }

        private static readonly Dictionary<string, string> _lastInfrequentMessages = new Dictionary<string, string>();

        public static void LogFormat(Level level, string format, params object[] args)
        {
            Debug.LogFormat("[" + level + "] " + format, args);
        }

        public static void LogInfrequent(string key, string message)
        {
            string last;
            // A new key, or a message that differs from the last one under that key, is logged,
            // and exact repeats are dropped. One entry per key is kept for the life of the app.
            if (!_lastInfrequentMessages.TryGetValue(key, out last) || last != message)
            {
                _lastInfrequentMessages[key] = message;
                Debug.Log(message);
            }
        }

        public static void LogFormatInfrequent(string key, string format, params object[] args)
        {
            // Formatting happens before the comparison, so a change in any argument logs again.
            LogInfrequent(key, string.Format(format, args));
        }
    }
}
