// Stand-in for the Android support library v7's AppCompatActivity, written only for what the app calls.

namespace Android.Support.V7.App;

public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
{
    ActionBar actionBar;
    public ActionBar SupportActionBar => actionBar ??= new ActionBar(this);

    public virtual bool OnSupportNavigateUp() => false;
}

// Its title is the activity's title.
public class ActionBar : Java.Lang.Object
{
    readonly Android.App.Activity activity;
    internal ActionBar(Android.App.Activity activity) { this.activity = activity; }

    public string Title { get => activity.Title; set => activity.Title = value; }
    public string Subtitle { get; set; }

    public void SetSubtitle(int resId) { Subtitle = activity.GetString(resId); }
    public void SetDisplayShowHomeEnabled(bool showHome) { }
    public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
}
