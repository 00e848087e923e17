// Stand-in for Mono.Android's Android.Content (contexts, intents, receivers, shared preferences),
// written only for what the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Content;

public abstract class Context : Java.Lang.Object
{
    public const string WifiService = "wifi";
    public const string LocationService = "location";

    public abstract Resources Resources { get; }
    public virtual Context ApplicationContext => StandIn.App;

    public string GetString(int resId) => Resources.GetString(resId);

    public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

    /// <summary>
    /// Only the wifi and location names give a service in this stub; every other name gives null,
    /// unlike Android, which also serves many other system services.
    /// </summary>
    public Java.Lang.Object GetSystemService(string name) =>
        name == WifiService ? StandIn.Wifi : name == LocationService ? StandIn.Location : null;

    // Posted to the UI thread, as on Android.
    public void StartActivity(Intent intent) => StandIn.StartActivity(intent);
    public void StartActivity(Type type) => StartActivity(new Intent(this, type));

    public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
    {
        StandIn.Receivers.RemoveAll(r => r.Receiver == receiver);
        StandIn.Receivers.Add((receiver, filter, this));
        return null;
    }

    /// <summary>
    /// The callback is dropped in this stub, so OnConfigurationChanged and OnLowMemory are never
    /// called, unlike Android, which calls registered callbacks.
    /// </summary>
    public void RegisterComponentCallbacks(IComponentCallbacks callback) { }

    public Context CreateConfigurationContext(Configuration overrideConfiguration) => new ContextImpl(overrideConfiguration);
}

// A base context: resources with their own, live configuration.
internal sealed class ContextImpl : Context
{
    internal ContextImpl(Configuration configuration) { Resources = new Resources(new Configuration(configuration)); }
    public override Resources Resources { get; }
}

public class ContextWrapper : Context
{
    public Context BaseContext { get; private set; }
    public override Resources Resources => BaseContext.Resources;

    protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    internal void Attach(Context @base) => AttachBaseContext(@base);
}

[Flags]
public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

public class Intent : Java.Lang.Object
{
    public const string ActionLocaleChanged = "android.intent.action.LOCALE_CHANGED";
    readonly Dictionary<string, string> extras = new();

    public Intent(string action) { Action = action; }
    public Intent(Context packageContext, Type type) { Component = type; }

    public string Action { get; set; }
    public ActivityFlags Flags { get; set; }
    internal Type Component { get; }

    public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    public Intent PutExtra(string name, string value) { extras[name] = value; return this; }

    public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
}

public class IntentFilter : Java.Lang.Object
{
    public IntentFilter(string action) { Action = action; }
    internal string Action { get; }
}

public abstract class BroadcastReceiver : Java.Lang.Object { public abstract void OnReceive(Context context, Intent intent); }

public interface IComponentCallbacks
{
    void OnConfigurationChanged(Configuration newConfig);
    void OnLowMemory();
}

public class DialogClickEventArgs : EventArgs
{
    public DialogClickEventArgs(int which) { Which = which; }
    public int Which { get; }
}

public enum FileCreationMode { Private = 0 }

public interface ISharedPreferences
{
    IDictionary<string, object> All { get; }
    string GetString(string key, string defValue);
    ISharedPreferencesEditor Edit();
}

public interface ISharedPreferencesEditor
{
    ISharedPreferencesEditor PutString(string key, string value);
    ISharedPreferencesEditor Remove(string key);
    void Apply();
    bool Commit();
}

// One XML file per name, as Android keeps them, in the folder named by env MPPTF_DATA (read when
// used; default mpptf-data in the system temp folder). Reads see every write at once.
internal sealed class SharedPreferences : ISharedPreferences
{
    static readonly object Gate = new();
    readonly string file;

    internal SharedPreferences(string name)
    {
        var folder = Environment.GetEnvironmentVariable("MPPTF_DATA");
        file = Path.Combine(string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "mpptf-data") : folder, name + ".xml");
    }

    Dictionary<string, string> Read()
    {
        lock (Gate)
        {
            return !File.Exists(file) ? new() : XDocument.Load(file, LoadOptions.PreserveWhitespace).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }
    }

    public IDictionary<string, object> All => Read().ToDictionary(p => p.Key, p => (object)p.Value);
    public string GetString(string key, string defValue) => Read().TryGetValue(key, out var value) ? value : defValue;
    public ISharedPreferencesEditor Edit() => new Editor(this);

    sealed class Editor : ISharedPreferencesEditor
    {
        readonly SharedPreferences prefs;
        readonly List<(string Key, string Value)> changes = new();
        internal Editor(SharedPreferences prefs) { this.prefs = prefs; }

        public ISharedPreferencesEditor PutString(string key, string value) { changes.Add((key, value)); return this; }
        public ISharedPreferencesEditor Remove(string key) => PutString(key, null);
        /// <summary>
        /// In this stub, Apply writes the file synchronously; Android applies the change in memory
        /// at once and writes the file in the background.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            lock (Gate)
            {
                var map = prefs.Read();
                foreach (var (key, value) in changes) if (value == null) map.Remove(key); else map[key] = value;
                changes.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                new XDocument(new XElement("map", map.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value))))
                    .Save(prefs.file);
            }
            return true;
        }
    }
}
