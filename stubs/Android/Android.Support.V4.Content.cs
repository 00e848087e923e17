// Stand-in for the Android support library v4's ContextCompat, written only for what the app calls.
using Android.Content;
using Android.Content.Res;

namespace Android.Support.V4.Content;

public static class ContextCompat { public static int GetColor(Context context, int id) => ResourceTable.Color(id); }
