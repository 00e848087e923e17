// Stand-in for the Android support library v4's fragments, written only for what the app calls.
using Android.OS;

namespace Android.Support.V4.App;

public class FragmentActivity : Android.App.Activity
{
    public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
}

public class FragmentManager : Java.Lang.Object { }

public class Fragment : Java.Lang.Object
{
    public FragmentActivity Activity { get; internal set; }
    public global::Android.Views.View View { get; internal set; }

    public virtual void OnCreate(Bundle savedInstanceState) { }
    public virtual global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState) => null;

    public string GetString(int resId) => Activity.GetString(resId);
}

public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
{
    /// <summary>
    /// This stub ignores the FragmentManager, while Android's FragmentPagerAdapter adds and
    /// attaches its fragments through it.
    /// </summary>
    public FragmentPagerAdapter(FragmentManager fm) { }
    public abstract Fragment GetItem(int position);
}
