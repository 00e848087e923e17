// Stand-in for Mono.Android's Android.Content.Res (configuration and resources), written only for what the app calls.
// Resources come from the app's Resources/ folder beside the host (values*/, layout/, menu/), found
// by name through the app's Resource class.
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

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o)
        {
            Locale = o.Locale;
            FontScale = o.FontScale;
        }

        public Locale Locale { get; set; }
        public float FontScale { get; set; } = 1f;

        public void SetLocale(Locale loc) { Locale = loc; }
        public void SetLayoutDirection(Locale loc) { }
    }

    public class Resources : Java.Lang.Object
    {
        internal Resources(Configuration configuration) { Configuration = configuration; }

        /// <summary>The live configuration: changing its locale changes the strings from then on.</summary>
        public Configuration Configuration { get; }
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => ResourceTable.String(id, Configuration.Locale);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>The app's resources: ids by the Resource class's nested classes, files under Resources/.</summary>
    internal static class ResourceTable
    {
        private static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();
        private static readonly Dictionary<(string, int), string> Names = new Dictionary<(string, int), string>();
        private static readonly Dictionary<string, Dictionary<string, string>> Values = new Dictionary<string, Dictionary<string, string>>();
        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Reads the Resource class named by the app assembly's ResourceDesignerAttribute.</summary>
        internal static void Load(Assembly app)
        {
            Ids.Clear(); Names.Clear(); Values.Clear();
            var designer = app.GetCustomAttribute<ResourceDesignerAttribute>();
            foreach (var kind in app.GetType(designer.FullName, true).GetNestedTypes())
            {
                var map = Ids[kind.Name.ToLowerInvariant()] = new Dictionary<string, int>();
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    map[field.Name] = id;
                    Names[(kind.Name.ToLowerInvariant(), id)] = field.Name;
                }
            }
        }

        internal static string Name(string kind, int id) => Names.TryGetValue((kind, id), out var name) ? name : null;
        internal static int Id(string kind, string name) => Ids.TryGetValue(kind, out var map) && map.TryGetValue(name, out var id) ? id : 0;

        /// <summary>"@string/x", "@+id/x" and the like to the resource id; null when not a known reference.</summary>
        internal static int? Ref(string value)
        {
            var slash = value?.IndexOf('/') ?? -1;
            if (slash < 0 || value[0] != '@') return null;
            var id = Id(value.Substring(1, slash - 1).TrimStart('+'), value.Substring(slash + 1));
            return id == 0 ? (int?)null : id;
        }

        internal static XDocument Xml(string kind, int id) =>
            XDocument.Load(Path.Combine(Folder, kind, (Name(kind, id) ?? throw NotFound(kind, id)) + ".xml"));

        /// <summary>values-LANG for the locale's language first, then values/.</summary>
        internal static string String(int id, Locale locale)
        {
            var key = "string/" + (Name("string", id) ?? throw NotFound("string", id));
            if (locale != null && ValuesIn("values-" + locale.Language).TryGetValue(key, out var text)) return text;
            return ValuesIn("values").TryGetValue(key, out text) ? text : throw NotFound("string", id);
        }

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB from values/colors.xml as an ARGB int.</summary>
        internal static int Color(int id)
        {
            if (!ValuesIn("values").TryGetValue("color/" + Name("color", id), out var hex)) throw NotFound("color", id);
            hex = hex.Trim().TrimStart('#');
            if (hex.Length <= 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            return (int)Convert.ToUInt32(hex.Length == 6 ? "FF" + hex : hex, 16);
        }

        private static Dictionary<string, string> ValuesIn(string folder)
        {
            lock (Values)
            {
                if (Values.TryGetValue(folder, out var values)) return values;
                values = Values[folder] = new Dictionary<string, string>();
                var path = Path.Combine(Folder, folder);
                if (Directory.Exists(path))
                {
                    foreach (var e in Directory.GetFiles(path, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements()))
                    {
                        if ((e.Name == "string" || e.Name == "color") && e.Attribute("name") != null)
                            values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = Unescape(e.Value);
                    }
                }
                return values;
            }
        }

        /// <summary>Android's string escapes: \n \t \' \" \\ \uXXXX; bare double quotes are dropped.</summary>
        private static string Unescape(string s)
        {
            var text = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') continue;
                if (c != '\\' || i + 1 == s.Length) { text.Append(c); continue; }
                c = s[++i];
                if (c == 'u' && i + 4 < s.Length)
                {
                    text.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16));
                    i += 4;
                }
                else text.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            return text.ToString();
        }

        private static Exception NotFound(string kind, int id) => new Resources.NotFoundException($"{kind} resource 0x{id:X8} ({Name(kind, id) ?? "no such id"})");
    }
}
