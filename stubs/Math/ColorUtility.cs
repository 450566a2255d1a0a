// Stand-in for the engine's ColorUtility (colour to HTML hex string).
using System.Globalization;

namespace UnityEngine {
    public static class ColorUtility {
        public static string ToHtmlStringRGBA(Color color) {
            return Channel(color.r) + Channel(color.g) + Channel(color.b) + Channel(color.a);
        }

        private static string Channel(float v) {
            int i = Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
            return i.ToString("X2", CultureInfo.InvariantCulture);
        }
    }
}
