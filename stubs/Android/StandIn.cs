// Stand-in for what Android runs around the app: the main (UI) thread and its looper, the activity
// stack, the open dialogs, broadcasts and the system configuration. The host program drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Locations;
using Android.Net.Wifi;
using Com.Xiasuhuei321.Loadingdialog.View;
using Java.Util;

namespace Android;

// One UI thread: a queue of work with its own SynchronizationContext.
internal sealed class Looper : SynchronizationContext
{
    readonly Queue<Action> queue = new();
    readonly Thread thread;
    bool busy, stopped;
    long last;

    internal Looper() => (thread = new Thread(Loop) { IsBackground = true }).Start();

    internal bool OnThread => Thread.CurrentThread == thread;

    internal void Post(Action action)
    {
        lock (queue)
        {
            if (stopped) return;
            queue.Enqueue(action);
            last = Environment.TickCount64;
            Monitor.Pulse(queue);
        }
    }

    // Nothing queued or running, nothing posted for that long.
    internal bool Quiet(int ms)
    {
        lock (queue) return queue.Count == 0 && !busy && Environment.TickCount64 - last >= ms;
    }

    internal void Stop()
    {
        lock (queue) { stopped = true; Monitor.Pulse(queue); }
        if (!OnThread) thread.Join(2000);
    }

    public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
    public override SynchronizationContext CreateCopy() => this;

    void Loop()
    {
        while (true)
        {
            Action action;
            lock (queue)
            {
                while (queue.Count == 0 && !stopped) Monitor.Wait(queue);
                if (stopped) return;
                action = queue.Dequeue();
                busy = true;
            }
            SetSynchronizationContext(this);
            try { action(); }
            catch (Exception e) { StandIn.Crash(e); }
            lock (queue) { busy = false; last = Environment.TickCount64; }
        }
    }
}

internal static class StandIn
{
    static readonly List<object> log = new();
    internal static Looper Looper;
    internal static Application App;
    internal static Configuration SystemConfig;
    internal static bool LocationOn, SettingsShown;
    internal static WifiManager Wifi;
    internal static readonly LocationManager Location = new();
    internal static readonly List<Activity> Stack = new(); // bottom to top
    static readonly HashSet<Activity> Stale = new(); // to be recreated when they come back into view
    internal static readonly List<object> Windows = new(); // dialogs and loading dialogs, the last on top
    internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Receivers = new();

    internal static Activity Top => Stack.LastOrDefault();
    internal static Activity Owner(object window) => window is Dialog d ? d.Owner : (window as LoadingDialog)?.Context as Activity;

    // The window on top of this activity: it takes the user's input.
    internal static object TopWindow(Activity activity)
    {
        lock (Windows) return Windows.LastOrDefault(w => Owner(w) == activity);
    }

    internal static void Show(object window) { lock (Windows) if (!Windows.Contains(window)) Windows.Add(window); }
    internal static void Hide(object window) { lock (Windows) Windows.Remove(window); }

    // A new phone: system locale zh-CN, no hotspot joined, a new UI thread.
    internal static void Reset(bool locationOn)
    {
        Looper?.Stop();
        App = null;
        Stack.Clear(); Stale.Clear(); Windows.Clear(); Receivers.Clear(); TakeLog();
        SystemConfig = new Configuration { Locale = Locale.Default = new Locale("zh", "CN") };
        LocationOn = locationOn;
        SettingsShown = false;
        Wifi = new WifiManager();
        Looper = new Looper();
    }

    // Runs on the UI thread and waits; when it throws, the crash is logged and default returned.
    internal static T Call<T>(Func<T> func)
    {
        if (Looper.OnThread) return func();
        T result = default;
        using var done = new ManualResetEventSlim();
        Looper.Post(() => { try { result = func(); } finally { done.Set(); } });
        if (!done.Wait(60000)) throw new TimeoutException("the UI thread is blocked");
        return result;
    }

    internal static void RunOnUiThread(Action action) { if (Looper.OnThread) action(); else Looper.Post(action); }

    // Waits (at most 15 s) until the UI thread has been quiet for 300 ms and no loading dialog is on
    // top of its activity (work in progress).
    internal static void Settle()
    {
        for (var start = Environment.TickCount64; Environment.TickCount64 - start < 15000;)
        {
            Thread.Sleep(25);
            if (Looper.Quiet(300) && !Call(() => Stack.Any(a => TopWindow(a) is LoadingDialog))) return;
        }
    }

    internal static void Log(object entry) { lock (log) log.Add(entry); }

    internal static List<object> TakeLog()
    {
        lock (log) try { return log.ToList(); } finally { log.Clear(); }
    }

    internal static void Crash(Exception e)
    {
        while (e is TargetInvocationException || e is AggregateException && e.InnerException != null) e = e.InnerException;
        Log($"crash: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
    }

    internal static void StartActivity(Intent intent) => Looper.Post(() => Launch(intent));

    static void Launch(Intent intent)
    {
        var top = Top;
        if (intent.Component == null)
        {
            if (intent.Action != Provider.Settings.ActionLocationSourceSettings) return;
            if (top != null) Pause(top);
            SettingsShown = LocationOn = true;
            return;
        }
        if (intent.Flags.HasFlag(ActivityFlags.ClearTask | ActivityFlags.NewTask)) Stack.ToList().ForEach(Destroy);
        else if (top != null)
        {
            Pause(top);
            if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Destroy(top);
        }
        Create(intent, Stack.Count);
    }

    // A new instance at this place on the stack: AttachBaseContext, OnCreate, OnResume, the menu.
    static void Create(Intent intent, int index)
    {
        var created = (Activity)Activator.CreateInstance(intent.Component);
        created.Intent = intent;
        created.Attach(new ContextImpl(SystemConfig));
        var label = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
        created.Title = ResourceTable.Ref(label) is int id ? created.GetString(id) : label;
        Stack.Insert(index, created);
        created.Create();
        if (created.Finishing) return;
        created.Resume();
        created.OnCreateOptionsMenu(created.Menu);
    }

    internal static void Finish(Activity activity)
    {
        activity.Finishing = true;
        Looper.Post(() =>
        {
            var wasTop = Top == activity;
            Destroy(activity);
            if (wasTop && Top != null && !SettingsShown) Resume(Top);
        });
    }

    // Leaves the settings screen, or closes a loading dialog or dialog that allows it, or the top activity.
    internal static void Back()
    {
        var top = Top;
        var window = TopWindow(top);
        if (SettingsShown)
        {
            SettingsShown = false;
            if (top != null) Resume(top);
        }
        else if (window is LoadingDialog loading) { if (!loading.InterceptBack) loading.Close(); }
        else if (window is Dialog dialog) { if (dialog.Cancelable) dialog.Dismiss(); }
        else top?.OnBackPressed();
    }

    // The system language changes, in Android's order: the configuration and the default locale, then
    // each open activity is recreated with its intent in its place (the one in view now, the others
    // when they come back into view), then the LOCALE_CHANGED broadcast.
    internal static void ChangeSystemLocale(Locale locale)
    {
        SystemConfig.Locale = Locale.Default = locale;
        Stale.UnionWith(Stack);
        if (Top != null && !SettingsShown) Resume(Top);
        var intent = new Intent(Intent.ActionLocaleChanged);
        foreach (var (receiver, filter, context) in Receivers.ToList()) if (filter.Action == intent.Action) receiver.OnReceive(context, intent);
    }

    static void Resume(Activity activity)
    {
        if (Stale.Remove(activity) && !activity.Finishing)
        {
            var index = Stack.IndexOf(activity);
            Destroy(activity);
            Create(activity.Intent, index);
        }
        else if (!activity.Resumed && !activity.Finishing) activity.Resume();
    }
    static void Pause(Activity activity) { if (activity.Resumed) activity.Pause(); }

    static void Destroy(Activity activity)
    {
        if (!Stack.Remove(activity)) return;
        Stale.Remove(activity);
        Pause(activity);
        activity.Finishing = true;
        lock (Windows) Windows.RemoveAll(w => Owner(w) == activity);
    }
}
