// Stand-in for the small UnityEngine modules the front end imports: U2D (SpriteAtlas), Analytics (disabled), Assertions (+ .Must), Rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    // No sprite assets ship with the stand-in: an atlas is empty.
    public class SpriteAtlas : Object
    {
        public int spriteCount => 0;

        public Sprite GetSprite(string name) => null;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    // Analytics is off: nothing is sent.
    public static class AnalyticsEvent
    {
        public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult GameOver(object levelIndexOrName = null, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
    }

    public static class Analytics
    {
        public static bool enabled { get; set; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException(message ?? "Assertion failed");
            }
        }

        public static void IsFalse(bool condition, string message = null) => IsTrue(!condition, message);
        public static void IsNotNull(object value, string message = null) => IsTrue(value != null, message);
        public static void IsNull(object value, string message = null) => IsTrue(value == null, message);
        public static void AreEqual<T>(T expected, T actual, string message = null) => IsTrue(Equals(expected, actual), message);
    }
}

namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions
    {
        public static void MustBeTrue(this bool value, string message = null) => Assert.IsTrue(value, message);
        public static void MustBeFalse(this bool value, string message = null) => Assert.IsFalse(value, message);
        public static void MustNotBeNull<T>(this T value, string message = null) where T : class => Assert.IsNotNull(value, message);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }
}
