// Stand-in for the small UnityEngine modules the front end imports: U2D (SpriteAtlas), Analytics (disabled); Assertions (+ .Must) and Rendering are imported with nothing used, so their namespaces are declared empty.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    // No sprite assets ship with the stand-in: an atlas is empty.
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => null;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        AnalyticsDisabled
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
    }
}

namespace UnityEngine.Assertions
{
}

namespace UnityEngine.Assertions.Must
{
}

namespace UnityEngine.Rendering
{
}
