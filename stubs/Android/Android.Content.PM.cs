// Stand-in for Mono.Android's Android.Content.PM, written only for what the app calls.
namespace Android.Content.PM;

public enum Permission { Denied = -1, Granted = 0 }
