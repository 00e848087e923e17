/*
 * Sets up process-wide language handling for the Android app. The base context passes through
 * LanguageUtil.InitAttach before any activity attaches. Once the application is created, a
 * lifecycle listener compares each new activity's language with the app's saved setting and
 * switches the activity when they differ.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Chteam.Agent;

namespace Dormeren.MpptF.Droid
{
    [Application]
    public class App : Application
    {
        /// <summary>
        /// The Xamarin runtime uses this constructor to wrap the Java-side Application instance
        /// from its JNI handle; it does no work of its own.
        /// </summary>
        public App(IntPtr handle, JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
        }

        protected override void AttachBaseContext(Context @base)
        {
            // 在任何Activity附加之前注册系统语言变更广播
            base.AttachBaseContext(LanguageUtil.InitAttach(@base, new LanguageChangeReceiver()));
        }

        class LanguageChangeReceiver : LanguageUtil.LanguageChangeReceiver
        {
            public void OnReceive(Context context, Intent intent)
            {
                // 系统语言与应用设置的语言一致，无需处理
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering here, before any activity exists, lets OnActivityCreated see every
            // activity the app opens.
            RegisterActivityLifecycleCallbacks(new ActivityLifecycleCallbacks());
            BuglyAgentHelper.Init(ApplicationContext, "YOUR_BUGLY_APP_ID");
        }

        class ActivityLifecycleCallbacks : Java.Lang.Object, Android.App.Application.IActivityLifecycleCallbacks
        {

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
                // The activity is switched to the saved app locale only when its current language
                // differs from that setting; the other lifecycle callbacks do nothing.
                if (!LanguageUtil.IsSameWithSetting(activity))
                {
                    LanguageUtil.ChangeAppLanguage(activity, LanguageUtil.GetAppLocale(activity));
                }
            }

            public void OnActivityDestroyed(Activity activity)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityResumed(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }

        }
    }
}
