using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Support.V7.App;
using Java.Util;
using Android.App;
using Android.Views;

namespace Dormeren.MpptF.Droid
{
    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the device's original density, captured once per process; 0 means it has not been
        /// captured yet and triggers the one-time setup below.
        /// </summary>
        private static float sNoncompatDensity;
        private static float sNoncompatScaledDensity;
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(LanguageUtil.OnAttach(@base));
        }

        private void SetCustomDensity(Activity activity, Application application)
        {
            // 以宽度为基准，适配全面屏
            DisplayMetrics displayMetrics = application.Resources.DisplayMetrics;
            if (sNoncompatDensity == 0)
            {
                sNoncompatDensity = displayMetrics.Density;
                sNoncompatScaledDensity = displayMetrics.ScaledDensity;
                // 监听字体修改
                application.RegisterComponentCallbacks(new ComponentCallbacks((sender, newConfig) =>
                {
                    // A font-size change leaves a new scaled density in the application metrics,
                    // so it is read again and the next activity's target follows the new font
                    // scale.
                    if (newConfig != null && newConfig.FontScale > 0)
                    {
                        sNoncompatScaledDensity = application.Resources.DisplayMetrics.ScaledDensity;
                    }
                }));
            }

            var targetDensity = displayMetrics.WidthPixels / /*width*/360f;
            // Keeps the user's font scale. For example, a screen 1080 px wide gives density 3.0,
            // and an original ratio of 3.025/2.75 (font scale 1.1) gives scaled density 3.3.
            var targetScaledDensity = targetDensity * (sNoncompatScaledDensity / sNoncompatDensity);
            // 160 dpi is the baseline for density 1, so a density of 3.0 becomes 480 dpi.
            var targetDensityDpi = (int)(160 * targetDensity);

            /*Application*/
            displayMetrics.Density = targetDensity;
            displayMetrics.DensityDpi = (DisplayMetricsDensity)targetDensityDpi;
            displayMetrics.ScaledDensity = targetScaledDensity;

            // Both the application and the activity metrics are overwritten, because resources
            // reached through either one would otherwise still report the original density.
            DisplayMetrics activityDisplayMetrics = activity.Resources.DisplayMetrics;
            activityDisplayMetrics.Density = targetDensity;
            activityDisplayMetrics.DensityDpi = (DisplayMetricsDensity)targetDensityDpi;
            activityDisplayMetrics.ScaledDensity = targetScaledDensity;
        }

        class ComponentCallbacks : Java.Lang.Object, Android.Content.IComponentCallbacks
        {
            public ComponentCallbacks(EventHandler<Configuration> configurationChanged)
            {
                ConfigurationChanged += configurationChanged;

            }

            public event EventHandler<Configuration> ConfigurationChanged;

            public void OnConfigurationChanged(Configuration newConfig)
            {
                ConfigurationChanged?.Invoke(this, newConfig);
            }

            public void OnLowMemory()
            {

            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // 让Activity等比缩放
            SetCustomDensity(this, Application);
            // Xamarin.Essentials is given the current activity and saved state so its features,
            // such as permission requests, can work for this screen.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SupportActionBar?.SetDisplayShowHomeEnabled(true);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar?.SetSubtitle(Resource.String.comm_copyright);
        }

        public override bool OnSupportNavigateUp()
        {
            // Finish closes this activity, so the up arrow acts like back and returns to the
            // previous screen.
            Finish();
            return base.OnSupportNavigateUp();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Permission results go to Xamarin.Essentials first so that its pending permission
            // requests complete, and only then to the normal handler.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
