/*
 * Keeps an app-chosen locale in private shared preferences and re-applies it to contexts.
 * InitAttach registers a receiver for system locale-change broadcasts. Like OnAttach, it then
 * compares the stored locale with Locale.Default, and when they differ it saves the locale, makes
 * it the process default and returns a context whose resources use it. Callers must keep using the
 * returned context, not the one they passed in. When nothing is saved, the stored locale falls
 * back field by field to Locale.Default.
 */
using Android.Content;
using Java.Util;

namespace Dormeren.MpptF.Droid
{
    ///<summary>
    /// Language类
    ///</summary>
    public static class LanguageUtil
    {
        /// <summary>
        /// 语言广播更改接口
        /// </summary>
        public interface LanguageChangeReceiver
        {
            /// <summary>
            /// 语言广播更改时触发
            /// </summary>
            /// <param name="context"></param>
            /// <param name="intent"></param>
            void OnReceive(Context context, Intent intent);
        }
        /// <summary>
        /// Reacts to system language changes. If the stored app locale no longer matches the new
        /// system default, it re-applies the app locale; otherwise it hands the broadcast on to the
        /// listener given to InitAttach.
        /// </summary>
        private class LocaleChangeReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                if (!Intent.ActionLocaleChanged.Equals(intent.Action))
                {
                    return;
                }
                // After a system change to, say, en-US while the app stored zh-CN, the two differ,
                // so the app locale is forced back as the process default.
                if (CheckDiff(context))
                {
                    ChangeAppLanguage(context, GetAppLocale(context));
                }
                else
                {
                    // Reached only when the stored locale already equals the new default, for
                    // example when nothing was ever saved.
                    _LanguageChangeReceiver.OnReceive(context, intent);
                }
            }
        }
        /// <summary>
        /// TAG
        /// </summary>
        public static readonly string TAG = typeof(LanguageUtil).FullName;
        /// <summary>
        /// A single shared instance, so every InitAttach call registers the same receiver object.
        /// </summary>
        private static readonly BroadcastReceiver Receiver = new LocaleChangeReceiver();
        private const string LANGUAGE = "Language";
        private const string COUNTRY = "Country";
        private const string SCRIPT = "Script";
        private static LanguageChangeReceiver _LanguageChangeReceiver;
        private static Context Context;
        ///<summary>
        /// 允许检测系统设置的语言被更改和设置的语言
        ///</summary>
        ///<param name="context">上下文</param>
        ///<param name="languageChangeReceiver">语言广播更改</param>
        public static Context InitAttach(Context context, LanguageChangeReceiver languageChangeReceiver)
        {
            Context = context;
            _LanguageChangeReceiver = languageChangeReceiver;
            IntentFilter filter = new IntentFilter(Intent.ActionLocaleChanged);
            // Registration happens before the locale check, so later system locale changes are
            // caught even when no change is applied now.
            context.RegisterReceiver(Receiver, filter);
            if (CheckDiff(context))
            {
                // ChangeAppLanguage sets Locale.Default, so a CheckDiff right after this returns
                // false until the system default changes again.
                context = ChangeAppLanguage(context, GetAppLocale(context));
            }

            return context;
        }
        ///<summary>
        /// 不进行更改语言方法
        ///</summary>
        ///<param name="context">上下文</param>
        public static Context OnAttach(Context context)
        {
            if (CheckDiff(context))
            {
                context = ChangeAppLanguage(context, GetAppLocale(context));
            }

            return context;
        }
        /// <summary>
        /// Sets the locale and layout direction on the context's configuration and wraps them in a
        /// new configuration context. Only the returned context is guaranteed to resolve resources
        /// in the new locale.
        /// </summary>
        private static Context UpdateResources(Context context, Locale locale)
        {
            var config = context.Resources.Configuration;
            config.SetLocale(locale);
#pragma warning disable 618
            config.SetLayoutDirection(locale);
#pragma warning restore 618
            return context.CreateConfigurationContext(config);
        }
        ///<summary>
        /// 以默认Activity方式更改语言
        ///</summary>
        ///<param name="context">上下文</param>
        ///<param name="locale">目标locale</param>
        ///<returns>配置好后 返回的context</returns>
        public static Context ChangeAppLanguage(Context context, Locale locale)
        {
            // The locale is persisted first, so GetAppLocale and CheckDiff see the new value at
            // once, even though Apply writes to disk asynchronously.
            SaveLocale(context, locale);
            Locale.Default = locale;
            return UpdateResources(context, locale);
        }
        private static void SaveLocale(Context context, Locale locale)
        {
            var data = context.GetSharedPreferences(TAG, FileCreationMode.Private);
            var editor = data.Edit();
            editor.PutString(LANGUAGE, locale.Language);
            editor.PutString(COUNTRY, locale.Country);
            // The script is stored only where GetAppLocale will read it back, which is the same
            // API-level check.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                editor.PutString(SCRIPT, locale.Script);
            }

            editor.Apply();
        }
        ///<summary>
        /// 获取设置的locale文件
        ///</summary>
        ///<param name="context">上下文</param>
        public static Locale GetAppLocale(Context context)
        {
            // Each missing preference falls back to the matching part of Locale.Default, so with
            // nothing stored the result mirrors the current default.
            var locale = new Locale(GetAppLanguage(context), GetAppCountry(context));
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                // The builder adds the stored script, such as Hans for simplified Chinese, which
                // the two-argument constructor cannot carry.
                return new Locale.Builder()
                         .SetLocale(locale)
                         .SetScript(GetAppScript(context))
                         .Build();
            }
            else
            {
                return locale;
            }
        }
        private static string GetAppLanguage(Context context)
        {
            var sp = context.GetSharedPreferences(TAG, FileCreationMode.Private);
            return sp.GetString(LANGUAGE, Locale.Default.Language);
        }
        private static string GetAppCountry(Context context)
        {
            var sp = context.GetSharedPreferences(TAG, FileCreationMode.Private);
            return sp.GetString(COUNTRY, Locale.Default.Country);
        }
        private static string GetAppScript(Context context)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                var sp = context.GetSharedPreferences(TAG, FileCreationMode.Private);
                return sp.GetString(SCRIPT, Locale.Default.Script);
            }

            // Only reached below Lollipop, where GetAppLocale never asks for a script.
            return "";
        }
        /// <summary>
        /// True when the stored locale is not equal to the process default; this decides whether
        /// the app language is re-applied.
        /// </summary>
        private static bool CheckDiff(Context context)
        {
            var local = GetAppLocale(context);
            return !local.Equals(Locale.Default);
        }
        ///<summary>
        /// 检查系统设置是否与APP设置相同
        ///</summary>
        ///<param name="context">上下文</param>
        ///<returns>Boolean</returns>
        public static bool IsSameWithSetting(Context context)
        {
            // Compares the locale the context's resources actually use, rather than
            // Locale.Default, with the stored one.
            var local = context.Resources.Configuration.Locale;
            return local.Equals(GetAppLocale(context));
        }
    }
}
