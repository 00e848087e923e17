// Stand-in for Mono.Android's Android.Widget (widgets as plain objects, adapters, toasts), written only for what the app calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if ((attrs as XmlAttributes)?.Android("orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        public Orientation Orientation { get; set; }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        private string text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (!(attrs is XmlAttributes a)) return;
            text = a.Text("text") ?? "";
            Hint = a.Text("hint");
        }

        /// <summary>Every set raises TextChanged, as Android's setText does.</summary>
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text));
            }
        }

        public string Hint { get; set; }
        internal Color? TextColor;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) { TextColor = color; }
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

        /// <summary>Toggles first, then raises Click.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action DataChanged;
        public void NotifyDataSetChanged() => DataChanged?.Invoke();
    }

    public class ArrayAdapter<T> : BaseAdapter, IListAdapter, ISpinnerAdapter
    {
        private readonly int resource;
        private readonly List<T> items;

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

        /// <summary>Strings come back wrapped as Java.Lang.String.</summary>
        Java.Lang.Object IAdapter.GetItem(int position)
        {
            object item = items[position];
            return item as Java.Lang.Object ?? (item == null ? null : new Java.Lang.String(item.ToString()));
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public void AddAll(ICollection<T> collection)
        {
            items.AddRange(collection);
            NotifyDataSetChanged();
        }

        /// <summary>Inflates the resource layout (a TextView) and shows the item's ToString().</summary>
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
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }

        internal void PerformItemLongClick(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(position));
        protected void OnItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position) { Position = position; }
            public int Position { get; }
            public bool Handled { get; set; } = true;
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Rows are the adapter's GetView, asked when the screen is printed.</summary>
        public IListAdapter Adapter { get; set; }
        public int DividerHeight { get; set; } = 1;
    }

    /// <summary>
    /// Selects item 0 when it gets items and nothing valid is selected, -1 when empty. ItemSelected is
    /// raised at once whenever the selection changes (by code, by the adapter's data, or by the user).
    /// </summary>
    public class Spinner : AdapterView
    {
        private ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int SelectedItemPosition { get; private set; } = -1;

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.DataChanged -= DataChanged;
                adapter = value;
                if (adapter is BaseAdapter now) now.DataChanged += DataChanged;
                SelectedItemPosition = -1;
                DataChanged();
            }
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition || position < 0 || position >= (adapter?.Count ?? 0)) return;
            SelectedItemPosition = position;
            OnItemSelected(position);
        }

        private void DataChanged()
        {
            var count = adapter?.Count ?? 0;
            if (count == 0) SelectedItemPosition = -1;
            else if (SelectedItemPosition < 0 || SelectedItemPosition >= count) SetSelection(0);
        }
    }

    /// <summary>Shown toasts appear in the next screen printout.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string text, kind;

        internal Toast(string text, string kind) { this.text = text; this.kind = kind; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, null);

        public void Show() => StandIn.Log((kind == null ? "toast: " : $"toast({kind}): ") + text);
    }
}
