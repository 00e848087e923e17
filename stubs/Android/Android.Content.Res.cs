// Stand-in for Mono.Android's Android.Content.Res, written only for what the app calls: resources come
// from the app's Resources/ folder beside the host, found by name through the app's Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;
using Java.Util;

namespace Android.Content.Res;

public class Configuration : Java.Lang.Object
{
    public Configuration() { }
    public Configuration(Configuration o) { Locale = o.Locale; FontScale = o.FontScale; }

    public Locale Locale { get; set; }
    public float FontScale { get; set; } = 1f;

    public void SetLocale(Locale loc) { Locale = loc; }
    public void SetLayoutDirection(Locale loc) { }
}

public class Resources : Java.Lang.Object
{
    internal Resources(Configuration configuration) { Configuration = configuration; }

    // The live configuration: changing its locale changes the strings from then on.
    public Configuration Configuration { get; }
    public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

    public string GetString(int id) => ResourceTable.String(id, Configuration.Locale);
}

// The app's resources: ids by the Resource class's nested classes (Id, Layout, String...), files under Resources/.
internal static class ResourceTable
{
    static readonly Dictionary<(string, int), string> Names = new();
    static readonly Dictionary<(string, string), int> Ids = new();
    static readonly Dictionary<string, Dictionary<string, string>> Values = new();
    static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

    // The Resource class named by the app assembly's ResourceDesignerAttribute.
    internal static void Load(Assembly app)
    {
        Names.Clear(); Ids.Clear(); Values.Clear();
        foreach (var kind in app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName, true).GetNestedTypes())
        {
            foreach (var field in kind.GetFields().Where(f => f.IsStatic && f.FieldType == typeof(int)))
            {
                var id = Ids[(kind.Name.ToLowerInvariant(), field.Name)] = (int)field.GetValue(null);
                Names[(kind.Name.ToLowerInvariant(), id)] = field.Name;
            }
        }
    }

    internal static string Name(string kind, int id) => Names.GetValueOrDefault((kind, id));

    // "@string/x", "@+id/x" and the like to the resource id; null when not a known reference.
    internal static int? Ref(string value)
    {
        var slash = value?.IndexOf('/') ?? -1;
        return slash > 0 && value[0] == '@' && Ids.TryGetValue((value.Substring(1, slash - 1).TrimStart('+'), value.Substring(slash + 1)), out var id) ? id : null;
    }

    internal static XDocument Xml(string kind, int id) =>
        XDocument.Load(Path.Combine(Folder, kind, (Name(kind, id) ?? throw NotFound(kind, id)) + ".xml"));

    // values-LANG for the locale's language first, then values/.
    internal static string String(int id, Locale locale)
    {
        var key = "string/" + (Name("string", id) ?? throw NotFound("string", id));
        if (locale != null && ValuesIn("values-" + locale.Language).TryGetValue(key, out var text)) return text;
        return ValuesIn("values").TryGetValue(key, out text) ? text : throw NotFound("string", id);
    }

    // #RGB, #ARGB, #RRGGBB or #AARRGGBB from values/colors.xml as an ARGB int.
    internal static int Color(int id)
    {
        if (!ValuesIn("values").TryGetValue("color/" + Name("color", id), out var hex)) throw NotFound("color", id);
        hex = hex.Trim().TrimStart('#');
        if (hex.Length <= 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
        return (int)Convert.ToUInt32(hex.Length == 6 ? "FF" + hex : hex, 16);
    }

    static Dictionary<string, string> ValuesIn(string folder)
    {
        lock (Values)
        {
            if (Values.TryGetValue(folder, out var values)) return values;
            var path = Path.Combine(Folder, folder);
            return Values[folder] = (Directory.Exists(path) ? Directory.GetFiles(path, "*.xml") : new string[0])
                .SelectMany(f => XDocument.Load(f).Root.Elements()).Where(e => (e.Name == "string" || e.Name == "color") && e.Attribute("name") != null)
                .GroupBy(e => e.Name.LocalName + "/" + (string)e.Attribute("name")).ToDictionary(g => g.Key, g => Unescape(g.Last().Value));
        }
    }

    // Android's string escapes: \n \t \' \" \\ \uXXXX; bare double quotes are dropped.
    static string Unescape(string s)
    {
        var text = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"') continue;
            if (c != '\\' || i + 1 == s.Length) { text.Append(c); continue; }
            c = s[++i];
            if (c == 'u' && i + 4 < s.Length) text.Append((char)Convert.ToInt32(s.Substring((i += 4) - 3, 4), 16));
            else text.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
        }
        return text.ToString();
    }

    static Exception NotFound(string kind, int id) => new InvalidOperationException($"{kind} resource 0x{id:X8} ({Name(kind, id) ?? "no such id"})");
}
