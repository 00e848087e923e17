// Stand-in for Mono.Android's Android.App (application, activities, dialogs), written only for what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string Label { get; set; }
    public bool MainLauncher { get; set; }
    public bool NoHistory { get; set; }
    public string Theme { get; set; }
    public bool AlwaysRetainTaskState { get; set; }
    public bool ResizeableActivity { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute { }

public class Application : ContextWrapper
{
    internal readonly List<IActivityLifecycleCallbacks> Callbacks = new();

    /// <summary>
    /// Both arguments are ignored in this stub; in Xamarin.Android this constructor passes them to
    /// the base to bind the object to its Java peer.
    /// </summary>
    public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

    public override Context ApplicationContext => this;

    public virtual void OnCreate() { }

    public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

    public interface IActivityLifecycleCallbacks
    {
        void OnActivityCreated(Activity activity, Bundle savedInstanceState);
        void OnActivityDestroyed(Activity activity);
        void OnActivityPaused(Activity activity);
        void OnActivityResumed(Activity activity);
        void OnActivitySaveInstanceState(Activity activity, Bundle outState);
        void OnActivityStarted(Activity activity);
        void OnActivityStopped(Activity activity);
    }
}

public class Activity : ContextWrapper
{
    internal View Content;
    internal readonly Menu Menu = new();
    internal bool Resumed, Finishing;

    public Intent Intent { get; set; }
    public string Title { get; set; }
    public Application Application => StandIn.App;
    public IWindowManager WindowManager => Views.WindowManager.Instance;
    public MenuInflater MenuInflater => new MenuInflater(this);

    // Calls the Application's lifecycle callbacks, as Android's Activity.onCreate does.
    protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Callbacks.ToList().ForEach(c => c.OnActivityCreated(this, savedInstanceState));
    protected virtual void OnResume() { }
    protected virtual void OnPause() { }

    public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    public virtual void OnBackPressed() => Finish();
    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

    public void SetContentView(int layoutResID) { Content = LayoutInflater.From(this).Inflate(layoutResID, null); }
    public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

    // Runs at once on the UI thread, else is posted to it.
    public void RunOnUiThread(Action action) => StandIn.RunOnUiThread(action);

    public void Finish() => StandIn.Finish(this);

    internal void Create() => OnCreate(null);
    internal void Resume() { Resumed = true; OnResume(); }
    internal void Pause() { Resumed = false; OnPause(); }
}

public class Dialog : Java.Lang.Object
{
    public Dialog(Context context) { Context = context; }

    public Context Context { get; }
    public Window Window { get; } = new Window();
    internal bool Cancelable = true;
    internal Activity Owner => Context as Activity;

    public void Show() => StandIn.Show(this);
    public void Dismiss() => StandIn.Hide(this);
}

public class AlertDialog : Dialog
{
    internal string TitleText, Message;
    internal string[] Items;
    internal View View;
    internal EventHandler<DialogClickEventArgs> ItemsHandler;
    internal (string Text, EventHandler<DialogClickEventArgs> Handler)? Positive, Negative;

    AlertDialog(Context context) : base(context) { }

    // Presses a button (-1 positive, -2 negative) or picks an item (0..), then dismisses the dialog.
    internal void Click(int which)
    {
        var handler = which >= 0 ? ItemsHandler : which == -1 ? Positive?.Handler : Negative?.Handler;
        handler?.Invoke(this, new DialogClickEventArgs(which));
        Dismiss();
    }

    public class Builder : Java.Lang.Object
    {
        readonly AlertDialog dialog;

        public Builder(Context context) { dialog = new AlertDialog(context); }

        public Builder SetTitle(string title) { dialog.TitleText = title; return this; }
        public Builder SetMessage(string message) { dialog.Message = message; return this; }
        public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
        /// <summary>
        /// The icon id is ignored in this stub and nothing is set, unlike Android's
        /// AlertDialog.Builder, which shows the icon in the dialog title.
        /// </summary>
        public Builder SetIcon(int iconId) => this;
        public Builder SetView(View view) { dialog.View = view; return this; }

        public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { (dialog.Items, dialog.ItemsHandler) = (items, handler); return this; }

        public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Positive = (text, handler); return this; }
        public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(dialog.Context.GetString(textId), handler);
        public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Negative = (text, handler); return this; }

        public AlertDialog Create() => dialog;
    }
}
