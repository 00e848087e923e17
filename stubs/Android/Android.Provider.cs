// Stand-in for Mono.Android's Android.Provider.Settings, written only for what the app calls.
namespace Android.Provider;

public static class Settings
{
    // Started as an activity: shows the location settings screen, which turns location on.
    public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
}
