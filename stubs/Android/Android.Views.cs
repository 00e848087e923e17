// Stand-in for Mono.Android's Android.Views (views as plain objects, layout and menu inflation, windows),
// written only for what the app calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

[Flags]
public enum GravityFlags { Center = 17 }

public class View : Java.Lang.Object
{
    public View(Context context) { Context = context; }

    public View(Context context, IAttributeSet attrs) : this(context)
    {
        if (!(attrs is XmlAttributes a)) return;
        Id = ResourceTable.Ref(a.Android("id")) ?? NoId;
        Visibility = Enum.TryParse<ViewStates>(a.Android("visibility"), true, out var visibility) ? visibility : ViewStates.Visible;
        Enabled = a.Android("enabled") != "false";
    }

    public const int NoId = -1;
    public Context Context { get; }
    public int Id { get; set; } = NoId;
    public ViewStates Visibility { get; set; }
    public bool Enabled { get; set; } = true;
    public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);
    /// <summary>
    /// In this stub the measured height is always 48 and Measure does nothing, whereas on Android
    /// the measured height comes from the last Measure call.
    /// </summary>
    public int MeasuredHeight => 48;

    public event EventHandler Click;

    public virtual bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }

    public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

    public T FindViewById<T>(int id) where T : View => (T)Find(id);
    internal virtual View Find(int id) => Id == id ? this : null;
}

public class ViewGroup : View
{
    readonly List<View> children = new();

    public ViewGroup(Context context) : base(context) { }
    public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

    public int ChildCount => children.Count;
    public View GetChildAt(int index) => children[index];
    public void AddView(View child) => children.Add(child);
    public void RemoveAllViews() => children.Clear();

    internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

    public class LayoutParams : Java.Lang.Object
    {
        public LayoutParams(int width, int height) { Width = width; Height = height; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}

// A layout element's attributes, as its view's (Context, IAttributeSet) constructor gets them.
internal sealed class XmlAttributes : IAttributeSet
{
    const string AndroidNs = "http://schemas.android.com/apk/res/android";
    readonly XElement element;
    readonly Context context;

    internal XmlAttributes(XElement element, Context context) { this.element = element; this.context = context; }

    public string GetAttributeValue(string namespaceURI, string name) => (string)element.Attribute(XName.Get(name, namespaceURI ?? ""));
    public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue) =>
        ResourceTable.Ref(GetAttributeValue(namespaceURI, attribute)) ?? defaultValue;

    internal string Android(string name) => GetAttributeValue(AndroidNs, name);

    // A text attribute: "@string/x" looked up for the context's locale, else the literal.
    internal string Text(string name)
    {
        var value = Android(name);
        return value != null && value.StartsWith("@string/") ? context.GetString(ResourceTable.Ref(value) ?? 0) : value;
    }
}

public class LayoutInflater : Java.Lang.Object
{
    readonly Context context;
    LayoutInflater(Context context) { this.context = context; }

    public static LayoutInflater From(Context context) => new LayoutInflater(context);

    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

    public View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var view = Create(ResourceTable.Xml("layout", resource).Root);
        // Unlike Android, root is never used to make layout params for the view, and the layout's
        // width and height attributes are not read, so every view keeps the match-parent width and
        // wrap-content height default.
        if (root == null || !attachToRoot) return view;
        root.AddView(view);
        return root;
    }

    // Android widgets by short name, the app's views by full class name.
    View Create(XElement element)
    {
        var name = element.Name.LocalName;
        var type = name.Contains('.')
            ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null)
            : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
        if (type == null) throw new InvalidOperationException("no view class " + name);
        var view = (View)Activator.CreateInstance(type, context, new XmlAttributes(element, context));
        foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Create(child));
        return view;
    }
}

public interface IMenu { }

public interface IMenuItem { int ItemId { get; } }

internal sealed class Menu : IMenu { internal readonly List<MenuItem> Items = new(); }

internal sealed class MenuItem : IMenuItem
{
    public int ItemId { get; set; }
    internal string Title;
}

public class MenuInflater : Java.Lang.Object
{
    readonly Context context;
    internal MenuInflater(Context context) { this.context = context; }

    public void Inflate(int menuRes, IMenu menu)
    {
        // Only the item elements directly under the root are read, with just their id and title;
        // Android's MenuInflater also builds groups and submenus and reads the other item
        // attributes.
        foreach (var item in ResourceTable.Xml("menu", menuRes).Root.Elements("item"))
        {
            var attrs = new XmlAttributes(item, context);
            ((Menu)menu).Items.Add(new MenuItem { ItemId = ResourceTable.Ref(attrs.Android("id")) ?? 0, Title = attrs.Text("title") });
        }
    }
}

public class Window : Java.Lang.Object { public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams(); }

public class WindowManagerLayoutParams : ViewGroup.LayoutParams
{
    public WindowManagerLayoutParams() : base(-1, -2) { }
    public GravityFlags Gravity { get; set; }
}

public interface IWindowManager { Display DefaultDisplay { get; } }

internal sealed class WindowManager : IWindowManager
{
    internal static readonly WindowManager Instance = new();
    public Display DefaultDisplay { get; } = new Display();
}

/// <summary>
/// Always 1080 in this stub; on Android the width comes from the actual display.
/// </summary>
public class Display : Java.Lang.Object { public int Width => 1080; }
