// Stand-in for the Android support library v4's ViewPager, written only for what the app calls.
using Android.Content;
using Android.Util;

namespace Android.Support.V4.View;

public abstract class PagerAdapter : Java.Lang.Object { public abstract int Count { get; } }

// Setting a FragmentPagerAdapter gives each fragment its Activity, OnCreate and OnCreateView at once and
// adds the views as pages; only the CurrentItem page is visible.
public class ViewPager : global::Android.Views.ViewGroup
{
    PagerAdapter adapter;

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
