// Stand-in host program for the Android app (Android is not rebuilt): starts the app on the Android
// stand-in and carries out a user's commands. Test API: new Host(options), Start(), Run(command), Dispose().
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Widget;
using Com.Xiasuhuei321.Loadingdialog.View;
using Java.Util;

namespace AndroidHost;

public sealed class HostOptions
{
    // The phone starts with location off (as --location-off).
    public bool LocationOff { get; set; }
}

// One phone running the app. Commands: screen, tap ID, type ID TEXT, item ID N, hold ID N, pick ID N,
// menu ID, dialog N|ok|cancel, back, wait SECONDS, locale TAG, quit; each returns the screen printout.
// Env MPPTF_AIR and MPPTF_DATA are read when used.
public sealed class Host : IDisposable
{
    readonly HostOptions options;
    bool disposed;

    public Host(HostOptions options = null) { this.options = options ?? new HostOptions(); }

    // True once the app's last activity has finished.
    public bool Ended => !disposed && StandIn.App != null && StandIn.Call(() => StandIn.Top == null && !StandIn.SettingsShown);

    // Creates the App (AttachBaseContext, OnCreate), starts the MainLauncher activity, returns the printout.
    public string Start()
    {
        StandIn.Reset(!options.LocationOff);
        StandIn.Call(() =>
        {
            var type = typeof(Dormeren.MpptF.Droid.App);
            ResourceTable.Load(type.Assembly);
            var app = StandIn.App = (Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.Attach(new ContextImpl(StandIn.SystemConfig));
            app.OnCreate();
            app.StartActivity(type.Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            return 0;
        });
        return Print(null);
    }

    // Carries out one command, lets the UI settle and returns the printout.
    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = parts.FirstOrDefault() ?? "screen", id = parts.ElementAtOrDefault(1) ?? "", rest = parts.ElementAtOrDefault(2) ?? "";
        if (verb == "quit")
        {
            Dispose();
            return "";
        }
        if (verb == "wait") Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(id, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1));
        var known = "screen wait tap type item hold pick menu dialog back locale".Split(' ').Contains(verb);
        return Print(!known ? "unknown command " + verb : verb == "wait" || verb == "screen" ? null : StandIn.Call(() => Execute(verb, id, rest)));
    }

    public void Dispose()
    {
        disposed = true;
        StandIn.Looper?.Stop();
    }

    static string Print(string error)
    {
        StandIn.Settle();
        return (error == null ? "" : "? " + error + "\n") + StandIn.Call(Screen.Print);
    }

    // On the UI thread; returns what went wrong, or null.
    static string Execute(string verb, string id, string rest)
    {
        var top = StandIn.Top;
        var window = StandIn.TopWindow(top);
        var dialog = window as AlertDialog;
        var n = int.TryParse(verb == "dialog" ? id : rest, out var i) ? i : -1;
        if (verb == "locale") StandIn.ChangeSystemLocale(Locale.ForLanguageTag(id));
        else if (top == null && !StandIn.SettingsShown) return "the app has ended";
        else if (verb == "back") StandIn.Back();
        else if (StandIn.SettingsShown) return "the location settings screen is open: back returns to the app";
        else if (window is LoadingDialog) return "a loading dialog is open";
        else if (verb == "dialog")
        {
            var which = dialog == null ? -3 : id == "ok" && dialog.Positive != null ? -1 : id == "cancel" && dialog.Negative != null ? -2
                : n >= 0 && n < (dialog.Items?.Length ?? 0) ? n : -3;
            if (which == -3) return "no dialog with " + id;
            dialog.Click(which);
        }
        else if (dialog != null && dialog.View == null) return "a dialog is open";
        else if (verb == "menu")
        {
            var item = top.Menu.Items.FirstOrDefault(m => ResourceTable.Name("id", m.ItemId) == id);
            if (item == null) return "no menu item " + id;
            top.OnOptionsItemSelected(item);
        }
        else
        {
            var view = Screen.Visible(dialog?.View ?? top.Content).FirstOrDefault(v => ResourceTable.Name("id", v.Id) == id);
            if (view == null) return "no view " + id + (dialog != null ? " in the dialog" : " on the screen");
            if (!view.Enabled) return id + " is disabled: nothing happens";
            var edit = Screen.Visible(view).OfType<EditText>().FirstOrDefault();
            var spinner = Screen.Visible(view).OfType<Spinner>().FirstOrDefault();
            var list = view as ListView;
            if (verb == "tap") view.PerformClick();
            else if (verb == "type" && edit != null) edit.Text = rest;
            else if (verb == "pick" && n >= 0 && n < (spinner?.Adapter?.Count ?? 0)) spinner.SetSelection(n);
            else if (verb == "item" && n >= 0 && n < (list?.Adapter?.Count ?? 0)) list.PerformItemClick(list.Adapter.GetView(n, null, list), n, n);
            else if (verb == "hold" && n >= 0 && n < (list?.Adapter?.Count ?? 0)) list.PerformItemLongClick(n);
            else return $"{verb} {id} {rest}: no such field, option or row";
        }
        return null;
    }
}
