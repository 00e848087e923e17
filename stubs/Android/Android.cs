// Stand-in for Mono.Android's Android.Manifest, written only for what the app calls.
namespace Android;

public static class Manifest
{
    public static class Permission
    {
        public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
    }
}
