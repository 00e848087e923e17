// Stand-in host program for the Android app: prints the screen as plain text, one view per line,
// indented by depth, then the open dialogs, the toasts and the loading messages since the last printout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content.Res;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.Xiasuhuei321.Loadingdialog.View;

namespace AndroidHost;

static class Screen
{
    // The visible views from this one down (a ViewPager shows its CurrentItem page).
    internal static IEnumerable<View> Visible(View view) =>
        view == null || view.Visibility != ViewStates.Visible ? Enumerable.Empty<View>() : Children(view).SelectMany(Visible).Prepend(view);

    static IEnumerable<View> Children(View view) => view is AdapterView || !(view is ViewGroup group) ? Enumerable.Empty<View>()
        : (view is ViewPager pager ? new[] { pager.CurrentItem } : Enumerable.Range(0, group.ChildCount)).Where(i => i < group.ChildCount).Select(group.GetChildAt);

    internal static string Print()
    {
        var s = new StringBuilder();
        var top = StandIn.SettingsShown ? null : StandIn.Top;
        if (StandIn.SettingsShown) s.AppendLine("== Settings: location is on (back returns to the app) ==");
        else if (top == null) s.AppendLine("== the app has ended ==");
        else
        {
            var subtitle = (top as AppCompatActivity)?.SupportActionBar.Subtitle;
            s.AppendLine($"== {top.GetType().Name}: {top.Title}{(subtitle == null ? "" : " | " + subtitle)} ==");
            if (top.Menu.Items.Count > 0) s.AppendLine("menu: " + string.Join(" | ", top.Menu.Items.Select(i => $"{Name(i.ItemId)} {Q(i.Title)}")));
            PrintView(s, top.Content, 0);
        }
        var showing = StandIn.Windows.Where(w => top != null && StandIn.Owner(w) == top).ToList();
        foreach (var window in showing)
        {
            if (window is AlertDialog dialog) PrintDialog(s, dialog);
            else s.AppendLine("loading: " + ((LoadingDialog)window).Text + " (showing)");
        }
        foreach (var entry in StandIn.TakeLog().Where(e => !showing.Contains(e))) s.AppendLine(entry is LoadingDialog l ? "loading: " + l.Text : entry.ToString());
        return s.ToString();
    }

    static void PrintView(StringBuilder s, View view, int depth)
    {
        if (view == null || view.Visibility != ViewStates.Visible) return;
        var line = Describe(view);
        if (line != null) s.Append(' ', 2 * depth++).AppendLine(line);
        for (int i = 0; view is ListView list && list.Adapter != null && i < list.Adapter.Count; i++)
        {
            string row;
            try { row = Describe(list.Adapter.GetView(i, null, list)); } catch (Exception e) { row = "(GetView failed: " + e.Message + ")"; }
            s.Append(' ', 2 * depth).Append($"[{i}] ").AppendLine(row.StartsWith("TextView ") ? row.Substring(9) : row);
        }
        foreach (var child in Children(view)) PrintView(s, child, depth);
    }

    // Null for a plain layout without an id.
    static string Describe(View view)
    {
        var type = view.GetType();
        var id = Name(view.Id);
        if (id == null && type.Assembly == typeof(View).Assembly && (type == typeof(View) || view is ViewGroup && !(view is AdapterView))) return null;
        var s = new StringBuilder(type.Name.Split('`')[0]);
        if (id != null) s.Append(" #").Append(id);
        if (view is TextView text) s.Append(' ').Append(Q(text.Text));
        if (view is EditText { Hint.Length: > 0 } edit) s.Append(" hint=").Append(Q(edit.Hint));
        if ((view as TextView)?.TextColor is { } color) s.Append(" color=").Append(color);
        if (view is CompoundButton button) s.Append(button.Checked ? " [on]" : " [off]");
        if (view is Spinner spinner && spinner.Adapter != null)
        {
            var items = Enumerable.Range(0, spinner.Adapter.Count).Select(i => spinner.Adapter.GetItem(i)?.ToString()).ToList();
            s.Append(" = ").Append(Q(spinner.SelectedItemPosition < 0 ? "" : items[spinner.SelectedItemPosition]));
            s.Append(" of ").Append(string.Join(" | ", items.Select((item, i) => i + " " + item)));
        }
        return s.Append(view.Enabled ? "" : " disabled").ToString();
    }

    static void PrintDialog(StringBuilder s, AlertDialog dialog)
    {
        s.AppendLine("dialog: " + Q(dialog.TitleText));
        foreach (var line in dialog.Message?.TrimEnd('\r', '\n').Split('\n') ?? new string[0]) s.AppendLine("  " + line);
        PrintView(s, dialog.View, 1);
        if (dialog.Items != null) s.AppendLine("  items: " + string.Join(" | ", dialog.Items.Select((item, i) => i + " " + item)));
        var buttons = new[] { ("ok", dialog.Positive), ("cancel", dialog.Negative) }.Where(b => b.Item2 != null).Select(b => b.Item1 + " " + Q(b.Item2.Value.Text));
        if (buttons.Any()) s.AppendLine("  buttons: " + string.Join(" | ", buttons));
    }

    static string Name(int id) => ResourceTable.Name("id", id);
    static string Q(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
}
