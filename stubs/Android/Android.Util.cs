// Stand-in for Mono.Android's Android.Util, written only for what the app calls.
namespace Android.Util;

public enum DisplayMetricsDensity { Xxhigh = 480 }

// A 1080 x 2160 screen at density 3; nothing is drawn.
public class DisplayMetrics : Java.Lang.Object
{
    public float Density { get; set; } = 3f;
    public float ScaledDensity { get; set; } = 3f;
    public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
    public int WidthPixels { get; set; } = 1080;
}

public interface IAttributeSet
{
    string GetAttributeValue(string namespaceURI, string name);
    int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
}
