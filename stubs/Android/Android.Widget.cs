// Stand-in for Mono.Android's Android.Widget (widgets as plain objects, adapters, toasts), written only for what the app calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget;

public enum Orientation { Horizontal = 0, Vertical = 1 }

public enum ToastLength { Short = 0, Long = 1 }

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        if ((attrs as XmlAttributes)?.Android("orientation") == "vertical") Orientation = Orientation.Vertical;
    }

    public Orientation Orientation { get; set; }
}

public class ScrollView : ViewGroup { public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { } }

public class TextView : View
{
    string text = "";
    internal Color? TextColor;

    public TextView(Context context) : base(context) { }
    public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        text = (attrs as XmlAttributes)?.Text("text") ?? "";
        Hint = (attrs as XmlAttributes)?.Text("hint");
    }

    // Every set raises TextChanged, as Android's setText does.
    public string Text
    {
        get => text;
        set { text = value ?? ""; TextChanged?.Invoke(this, new TextChangedEventArgs()); }
    }

    public string Hint { get; set; }
    public event EventHandler<TextChangedEventArgs> TextChanged;
    public void SetTextColor(Color color) => TextColor = color;
}

public class EditText : TextView
{
    public EditText(Context context) : base(context) { }
    public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class Button : TextView
{
    public Button(Context context) : base(context) { }
    public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class CompoundButton : Button
{
    public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Checked = (attrs as XmlAttributes)?.Android("checked") == "true";
    }

    public bool Checked { get; set; }

    // Toggles first, then raises Click.
    public override bool PerformClick()
    {
        Checked = !Checked;
        return base.PerformClick();
    }
}

public class Switch : CompoundButton { public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { } }

public interface IAdapter
{
    int Count { get; }
    Java.Lang.Object GetItem(int position);
    View GetView(int position, View convertView, ViewGroup parent);
}

public interface IListAdapter : IAdapter { }

public interface ISpinnerAdapter : IAdapter { }

public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter, ISpinnerAdapter
{
    readonly int resource;
    readonly List<T> items;

    public ArrayAdapter(Context context, int resource) : this(context, resource, new List<T>()) { }
    public ArrayAdapter(Context context, int resource, IList<T> objects)
    {
        Context = context;
        this.resource = resource;
        items = new List<T>(objects);
    }

    public Context Context { get; }
    public int Count => items.Count;
    public T GetItem(int position) => items[position];
    /// <summary>
    /// Clear and AddAll change the list without notifying anything, whereas Android's ArrayAdapter
    /// calls notifyDataSetChanged after them by default.
    /// </summary>
    public void Clear() => items.Clear();
    public void AddAll(ICollection<T> collection) => items.AddRange(collection);

    // Strings come back wrapped as Java.Lang.String.
    Java.Lang.Object IAdapter.GetItem(int position) =>
        items[position] is var item && item is Java.Lang.Object o ? o : item == null ? null : new Java.Lang.String(item.ToString());

    // The resource layout (a TextView) showing the item's ToString().
    public virtual View GetView(int position, View convertView, ViewGroup parent)
    {
        var view = (TextView)(convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false));
        view.Text = items[position]?.ToString();
        return view;
    }
}

public abstract class AdapterView : ViewGroup
{
    protected AdapterView(Context context) : base(context) { }
    protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

    public event EventHandler<ItemClickEventArgs> ItemClick;
    public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
    public event EventHandler<ItemSelectedEventArgs> ItemSelected;

    public bool PerformItemClick(View view, int position, long id)
    {
        ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position });
        return ItemClick != null;
    }

    internal void PerformItemLongClick(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs { Position = position });
    protected void OnItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Position = position });

    public class ItemClickEventArgs : EventArgs { public int Position { get; internal set; } }

    public class ItemLongClickEventArgs : EventArgs { public int Position { get; internal set; } }

    public class ItemSelectedEventArgs : EventArgs { public int Position { get; internal set; } }
}

public class ListView : AdapterView
{
    public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

    // Rows are the adapter's GetView, asked when the screen is printed.
    public IListAdapter Adapter { get; set; }
    public int DividerHeight { get; set; } = 1;
}

// Setting an adapter with items selects item 0, as Android does; ItemSelected is raised at once
// whenever the selection changes, by code or by the user.
public class Spinner : AdapterView
{
    ISpinnerAdapter adapter;

    public Spinner(Context context) : base(context) { }

    public int SelectedItemPosition { get; private set; } = -1;

    public ISpinnerAdapter Adapter
    {
        get => adapter;
        // Unlike Android, where the first selection callback is posted and arrives after layout,
        // ItemSelected for item 0 is raised during this setter, before the caller's next line
        // runs.
        set { adapter = value; SelectedItemPosition = -1; SetSelection(0); }
    }

    public void SetSelection(int position)
    {
        if (position == SelectedItemPosition || position < 0 || position >= (adapter?.Count ?? 0)) return;
        SelectedItemPosition = position;
        OnItemSelected(position);
    }
}

// Shown toasts appear in the next screen printout.
public class Toast : Java.Lang.Object
{
    readonly string text, kind;

    internal Toast(string text, string kind) { this.text = text; this.kind = kind; }

    /// <summary>
    /// Nothing is displayed in this stub; the text goes to StandIn.Log, while Android shows it on
    /// screen for a short or long time.
    /// </summary>
    public void Show() => StandIn.Log((kind == null ? "toast: " : $"toast({kind}): ") + text);
}
