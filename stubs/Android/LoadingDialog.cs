// Stand-in for the LoadingDialog binding library (Com.Xiasuhuei321.Loadingdialog), written only for what the app calls.
using Android;
using Android.Content;

namespace Com.Xiasuhuei321.Loadingdialog.View;

// A modal spinner with a text; shown until Close.
public class LoadingDialog : Java.Lang.Object
{
    public LoadingDialog(Context context) { Context = context; }

    internal Context Context { get; }
    internal string Text { get; private set; }
    internal bool InterceptBack { get; private set; }

    public LoadingDialog SetLoadingText(string text) { Text = text; return this; }
    public LoadingDialog SetInterceptBack(bool interceptBack) { InterceptBack = interceptBack; return this; }

    public void Show() { StandIn.Show(this); StandIn.Log(this); }

    public void Close() => StandIn.Hide(this);
}
