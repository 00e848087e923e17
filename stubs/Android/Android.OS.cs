// Stand-in for Mono.Android's Android.OS, written only for what the app calls.
namespace Android.OS;

public sealed class Bundle : Java.Lang.Object { }

public enum BuildVersionCodes { Lollipop = 21, P = 28 }

public static class Build
{
    public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.P; }
}
