/*
 * Shows the parameter settings of the device named in the DeviceName intent extra. It builds one
 * settings fragment for MPPT, one for the inverter, or both, according to the device type flags.
 * Tab clicks and OnResume move the pager and ask the visible fragment to reload its parameter
 * values; each load is started and not awaited.
 */
using Android.App;
using Android.OS;
using Dormeren.MpptF.Device;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.Droid.Fragments;
using System.Collections.Generic;

namespace Dormeren.MpptF.Droid
{
    [Activity(Label = "@string/param_activity", Theme = "@style/AppTheme", ResizeableActivity = true)]
    public class ParamActivity : BaseActivity
    {
        // Device SSID
        public const string Param_DeviceName = "DeviceName";

        private string DeviceSSID { get; set; }
        private DeviceInfo DeviceInfo { get; set; }
        private Components.ViewPager ViewPager { get; set; }
        private TabButtons TabButtons { get; set; }
        private FragmentPagerAdapter<SettingFragment> Adapter { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.layout_param_fragment);

            DeviceSSID = Intent.GetStringExtra(Param_DeviceName);
            DeviceInfo = new DeviceInfo(DeviceSSID);
            Title = GetString(Resource.String.main_menu_param);

            // When the device has an Id, the title gets it appended in parentheses after the
            // action bar title.
            if (!string.IsNullOrWhiteSpace(DeviceInfo?.Id))
            {
                Title = SupportActionBar.Title + "(" + DeviceInfo.Id + ")";
            }

            ViewPager = FindViewById<Components.ViewPager>(Resource.Id.ParamPager);
            TabButtons = FindViewById<TabButtons>(Resource.Id.ParamTabBt);

            // Order matters: when both flags are set, MPPT is page 0 and INV is page 1, which the
            // tab handler's indexes rely on.
            var views = new List<SettingFragment>();
            if ((DeviceInfo.Type & DeviceInfo.DeviceType.OnlyMPPT) > 0)
            {
                views.Add(new MPPTParameterSettingFragment());
            }

            if ((DeviceInfo.Type & DeviceInfo.DeviceType.OnlyINV) > 0)
            {
                views.Add(new INVParameterSettingFragment());
            }

            // Tabs stay visible only for the exact MPPTINV type; for any other type the pager
            // holds a single page and no tab switching happens.
            if (DeviceInfo.Type != DeviceInfo.DeviceType.MPPTINV)
            {
                TabButtons.Visibility = Android.Views.ViewStates.Gone;
            }

            Adapter = new FragmentPagerAdapter<SettingFragment>(this.SupportFragmentManager) { Views = views };
            ViewPager.Adapter = Adapter;

            TabButtons.ButtonClick += TabButtons_ButtonClick;
        }

        private void TabButtons_ButtonClick(object sender, TabButtons.Button e)
        {
            // Any button other than MPPT selects page 1.
            switch (e)
            {
                case TabButtons.Button.MPPT:
                    ViewPager.CurrentItem = 0;
                    Adapter.Views[0].LoadParameterValues().ConfigureAwait(false);
                    break;
                default:
                    ViewPager.CurrentItem = 1;
                    Adapter.Views[1].LoadParameterValues().ConfigureAwait(false);
                    break;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloads whichever page is showing each time the activity returns to the foreground,
            // including right after OnCreate.
            Adapter.Views[ViewPager.CurrentItem].LoadParameterValues().ConfigureAwait(false);
        }
    }
}
