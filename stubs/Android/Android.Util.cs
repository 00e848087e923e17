// Stand-in for Mono.Android's Android.Util, written only for what the app calls.
namespace Android.Util
{
    public enum DisplayMetricsDensity { Medium = 160, Xxhigh = 480 }

    /// <summary>A 1080 x 2160 screen at density 3; nothing is drawn.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2160;
    }

    /// <summary>The attributes of a layout element.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
        int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
    }
}
