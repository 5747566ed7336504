/*
 * Writes each event to the Unity console and, when the caller asks and Unity Analytics is enabled,
 * also sends it as a custom event. The specific Log methods either build a one-entry parameter
 * dictionary or pass true. Every one of them goes through LogEvent, which shapes the payload the
 * same way for both the console and Unity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Handelabra
{
    /// <summary>
    /// Logs player events and, when Unity Analytics is on, reports them as custom events.
    /// </summary>
    public class AnalyticsHelper
    {
        protected static bool UnityEnabled
        {
            get { return Analytics.enabled; }
        }

        public static void LogEvent(string eventName, object data, bool sendToUnity)
        {
            // A dictionary payload is used as is. Anything else, including null or the true sent
            // by the tutorial events, is wrapped as a one-entry dictionary under "Value".
            var parameters = data as IDictionary<string, object> ?? new Dictionary<string, object> { { "Value", data } };
            Debug.Log("Analytics " + eventName + ": " + parameters.ToRecursiveString());
            if (sendToUnity && UnityEnabled)
            {
                var result = AnalyticsEvent.Custom(eventName, parameters);
                // A failed send only writes a warning with the result code; the event is not
                // retried and no error reaches the caller.
                if (result != AnalyticsResult.Ok)
                {
                    Debug.LogWarningFormat("Unity Analytics error: {0}", result);
                }
            }
        }

        public static void LogScreenVisit(string screenName)
        {
            LogEvent("ScreenVisit", new Dictionary<string, object> { { "Screen", screenName } }, true);
        }

        public static void LogTutorialStart()
        {
            LogEvent("TutorialStart", true, true);
        }

        public static void LogTutorialSkip()
        {
            LogEvent("TutorialSkip", true, true);
        }

        public static void LogAchievementUnlocked(string identifier)
        {
            LogEvent("AchievementUnlocked", new Dictionary<string, object> { { "Achievement", identifier } }, true);
        }
    }
}
