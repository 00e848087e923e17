// Stand-in for Mono.Android's Java.Util.Locale, written only for what the app calls.
using System;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private static Locale defaultLocale = new Locale("zh", "CN");

        public Locale(string language) : this(language, "", "") { }
        public Locale(string language, string country) : this(language, country, "") { }
        private Locale(string language, string country, string script)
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

        public static Locale Default
        {
            get => defaultLocale;
            set => defaultLocale = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>"en", "en-US", "zh_CN", "zh-Hans-CN".</summary>
        public static Locale ForLanguageTag(string tag)
        {
            string language = "", country = "", script = "";
            foreach (var part in (tag ?? "").Split('-', '_'))
            {
                if (language.Length == 0) language = part;
                else if (part.Length == 4) script = part;
                else if (part.Length == 2 || part.Length == 3 && char.IsDigit(part[0])) country = part;
            }
            return new Locale(language, country, script);
        }

        public override bool Equals(object obj) => obj is Locale l && l.Language == Language && l.Country == Country && l.Script == Script;
        public override int GetHashCode() => (Language + "_" + Country + "_" + Script).GetHashCode();
        public override string ToString() => Language + (Country.Length + Script.Length > 0 ? "_" + Country : "") + (Script.Length > 0 ? "_#" + Script : "");

        public sealed class Builder : Java.Lang.Object
        {
            private string language = "", country = "", script = "";

            public Builder SetLocale(Locale locale)
            {
                language = locale.Language; country = locale.Country; script = locale.Script;
                return this;
            }

            public Builder SetScript(string script)
            {
                this.script = script ?? "";
                return this;
            }

            public Locale Build() => new Locale(language, country, script);
        }
    }
}
