/*
 * Shows live data for one device whose SSID arrives in the DeviceName intent extra. A DeviceInfo
 * built from that SSID decides whether the view pager gets an MPPT page, an INV page or both. The
 * tab buttons appear only when both pages exist; switching tabs pauses updates on the page being
 * left and starts them on the one shown. OnPause and OnResume do the same for the current page. A
 * button opens ParamActivity with the same SSID.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Dormeren.MpptF.Device;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.Droid.Fragments;

namespace Dormeren.MpptF.Droid
{
    [Activity(Label = "@string/data_activity", Theme = "@style/AppTheme", ResizeableActivity = true)]
    public class DataActivity : BaseActivity
    {
        public const string Param_DeviceName = "DeviceName";
        private string DeviceSSID { get; set; }
        private Dormeren.MpptF.Device.DeviceInfo DeviceInfo { get; set; }
        private Components.ViewPager ViewPager { get; set; }
        private FragmentPagerAdapter<DataFragment> Adapter { get; set; }
        private TabButtons TabButtons { get; set; }
        private Button GotoParamFixButton { get; set; }
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.data_activity_content);
            // The SSID stays in a field so that ParamActivity can later be opened for the same
            // device.
            DeviceSSID = Intent.GetStringExtra(Param_DeviceName);
            DeviceInfo = new Dormeren.MpptF.Device.DeviceInfo(DeviceSSID);
            Title = GetString(Resource.String.title_data);
            if (!string.IsNullOrWhiteSpace(DeviceInfo?.Id))
            {
                Title += $"({DeviceInfo.Id})";
            }

            ViewPager = FindViewById<Components.ViewPager>(Resource.Id.viewPage);
            TabButtons = FindViewById<TabButtons>(Resource.Id.tabButtons);
            GotoParamFixButton = FindViewById<Button>(Resource.Id.btnGotoParamFix);
            var fragments = new List<DataFragment>();
            // Type is read as bit flags. A type with the MPPT bit gets the MPPT page first, so
            // with both bits set the MPPT page is index 0 and the INV page is index 1, which the
            // tab handler relies on.
            if ((DeviceInfo.Type & Dormeren.MpptF.Device.DeviceInfo.DeviceType.OnlyMPPT) > 0)
            {
                fragments.Add(new MPPTDataFragment());
            }

            if ((DeviceInfo.Type & Dormeren.MpptF.Device.DeviceInfo.DeviceType.OnlyINV) > 0)
            {
                fragments.Add(new INVDataFragment());
            }

            // With a single page there is nothing to switch to, so the tabs are hidden.
            if (DeviceInfo.Type != Dormeren.MpptF.Device.DeviceInfo.DeviceType.MPPTINV)
            {
                TabButtons.Visibility = Android.Views.ViewStates.Gone;
            }

            Adapter = new FragmentPagerAdapter<DataFragment>(SupportFragmentManager) { Views = fragments };
            ViewPager.Adapter = Adapter;
            GotoParamFixButton.Click += GotoParamFixButton_Click;
            TabButtons.ButtonClick += TabButtons_ButtonClick;
        }

        private void GotoParamFixButton_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ParamActivity));
            intent.PutExtra(Param_DeviceName, DeviceSSID);
            StartActivity(intent);
        }

        private void TabButtons_ButtonClick(object sender, TabButtons.Button e)
        {
            // MPPT maps to page 0 and any other button maps to page 1. Nothing happens when the
            // chosen page is already shown, so updates are not restarted needlessly.
            if (e == TabButtons.Button.MPPT)
            {
                if (ViewPager.CurrentItem != 0)
                {
                    ViewPager.CurrentItem = 0;
                    // Moving the pager does not move updates by itself, so the page being left is
                    // paused and the new one started explicitly.
                    Adapter.Views[1].PauseUpdate();
                    Adapter.Views[0].StartUpdate();
                }
            }
            else
            {
                if (ViewPager.CurrentItem != 1)
                {
                    ViewPager.CurrentItem = 1;
                    Adapter.Views[0].PauseUpdate();
                    Adapter.Views[1].StartUpdate();
                }
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Only the current page is paused or resumed, because the tab handler keeps the hidden
            // page paused.
            Adapter.Views[ViewPager.CurrentItem].PauseUpdate();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Adapter.Views[ViewPager.CurrentItem].StartUpdate();
        }
    }
}
