// Stand-in for Mono.Android's Android.Locations, written only for what the app calls.
namespace Android.Locations;

// Location is on unless the host was started with it off; the settings screen turns it on.
public class LocationManager : Java.Lang.Object
{
    public const string GpsProvider = "gps";
    public const string NetworkProvider = "network";

    internal LocationManager() { }

    public bool IsProviderEnabled(string provider) => StandIn.LocationOn;
}
