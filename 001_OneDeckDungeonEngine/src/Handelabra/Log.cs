/*
 * Each level formats its message and raises the matching event. When nothing is subscribed to that
 * level the message is silently dropped, and any number of handlers may subscribe.
 */
using System;

namespace Handelabra
{
    /// <summary>
    /// The engine's log: each level hands its message to whoever listens (the front end, the example).
    /// </summary>
    public static class Log
    {
        public static event Action<string> DebugDelegate;
        public static event Action<string> WarningDelegate;
        public static event Action<string> ErrorDelegate;

        public static void Debug(string message, params object[] args)
        {
            DebugDelegate?.Invoke(Format(message, args));
        }

        public static void Warning(string message, params object[] args)
        {
            WarningDelegate?.Invoke(Format(message, args));
        }

        public static void Error(string message, params object[] args)
        {
            ErrorDelegate?.Invoke(Format(message, args));
        }

        private static string Format(string message, object[] args)
        {
            // string.Format runs only when arguments are given. A message with literal braces and
            // no arguments therefore passes through unchanged instead of throwing.
            return args != null && args.Length > 0 ? string.Format(message, args) : message;
        }
    }
}
