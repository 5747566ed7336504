using System.Globalization;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Converts between colors and their hexadecimal "RRGGBB" text.
    /// </summary>
    public static class HexColor
    {
        /// <summary>
        /// Reads the first six hex digits as R, G and B. Any characters after the sixth are
        /// ignored, and alpha is always 1. Text that is too short or not hex throws.
        /// </summary>
        public static Color HexToRGB(string hex)
        {
            float Channel(int index) => byte.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber) / 255f;
            return new Color(Channel(0), Channel(1), Channel(2));
        }

        public static string RGBToHex(Color color)
        {
            // Each channel is clamped to 0..1 before scaling, so out-of-range values saturate. For
            // example, 0.5 rounds to 128 and gives "80". Alpha is not written.
            string Channel(float value) => ((byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f)).ToString("X2");
            return Channel(color.r) + Channel(color.g) + Channel(color.b);
        }
    }
}
