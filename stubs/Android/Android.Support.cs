// Stand-in for the Android support libraries v4 (fragments, ViewPager, ContextCompat) and v7 (AppCompatActivity),
// written only for what the app calls.
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android.Support.V4.App
{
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
        public FragmentPagerAdapter(FragmentManager fm) { }
        public abstract Fragment GetItem(int position);
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
    }

    /// <summary>
    /// Setting a FragmentPagerAdapter gives each fragment its Activity, OnCreate and OnCreateView at once and
    /// adds the views as pages; only the CurrentItem page is visible.
    /// </summary>
    public class ViewPager : global::Android.Views.ViewGroup
    {
        private PagerAdapter adapter;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CurrentItem { get; set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                RemoveAllViews();
                CurrentItem = 0;
                adapter = value;
                if (!(value is Android.Support.V4.App.FragmentPagerAdapter fragments)) return;
                for (int i = 0; i < fragments.Count; i++)
                {
                    var fragment = fragments.GetItem(i);
                    fragment.Activity = Context as Android.Support.V4.App.FragmentActivity;
                    fragment.OnCreate(null);
                    fragment.View = fragment.OnCreateView(global::Android.Views.LayoutInflater.From(Context), this, null);
                    if (fragment.View != null) AddView(fragment.View);
                }
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => ResourceTable.Color(id);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        private ActionBar actionBar;

        public ActionBar SupportActionBar => actionBar ??= new ActionBar(this);

        public virtual bool OnSupportNavigateUp() => false;
    }

    /// <summary>Its title is the activity's title.</summary>
    public class ActionBar : Java.Lang.Object
    {
        private readonly Android.App.Activity activity;
        internal ActionBar(Android.App.Activity activity) { this.activity = activity; }

        public string Title { get => activity.Title; set => activity.Title = value; }
        public string Subtitle { get; set; }

        public void SetSubtitle(int resId) { Subtitle = activity.GetString(resId); }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
    }
}
