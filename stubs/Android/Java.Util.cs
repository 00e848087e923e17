// Stand-in for Mono.Android's Java.Util.Locale, written only for what the app calls.
namespace Java.Util;

public sealed class Locale : Java.Lang.Object
{

    /// <summary>
    /// A null language or country becomes "" here, while Java's constructor throws a
    /// NullPointerException.
    /// </summary>
    public Locale(string language, string country) : this(language, country, "") { }
    Locale(string language, string country, string script)
    {
        Language = (language ?? "").ToLowerInvariant();
        Country = (country ?? "").ToUpperInvariant();
        script = script ?? "";
        Script = script.Length == 0 ? "" : char.ToUpperInvariant(script[0]) + script.Substring(1).ToLowerInvariant();
    }

    public string Language { get; }
    public string Country { get; }
    public string Script { get; }

    public static Locale SimplifiedChinese { get; } = new Locale("zh", "CN");
    public static Locale Us { get; } = new Locale("en", "US");

    public static Locale Default { get; set; } = new Locale("zh", "CN");

    // "en", "en-US", "zh_CN", "zh-Hans-CN".
    public static Locale ForLanguageTag(string tag)
    {
        string language = "", country = "", script = "";
        // Underscores also split here, and any first part becomes the language, while Java ignores
        // the first ill-formed subtag and all after it.
        foreach (var part in (tag ?? "").Split('-', '_'))
        {
            if (language.Length == 0) language = part;
            else if (part.Length == 4) script = part;
            else if (part.Length == 2) country = part;
        }
        return new Locale(language, country, script);
    }

    public override bool Equals(object obj) => obj is Locale l && l.Language == Language && l.Country == Country && l.Script == Script;
    public override int GetHashCode() => (Language + "_" + Country + "_" + Script).GetHashCode();

    public sealed class Builder : Java.Lang.Object
    {
        string language = "", country = "", script = "";

        public Builder SetLocale(Locale locale) { (language, country, script) = (locale.Language, locale.Country, locale.Script); return this; }
        public Builder SetScript(string script) { this.script = script ?? ""; return this; }

        public Locale Build() => new Locale(language, country, script);
    }
}
