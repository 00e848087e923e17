/*
 * Lists device Wi-Fi networks in two groups. Configured devices come from WiFiService's saved
 * device infos. New devices are scanned hotspots whose SSID starts with MPPT and that are not
 * saved yet. Refresh fills both lists and the static Hotspots collection, which the adapter, the
 * long-press menu and ConnectToWiFi then read to tell whether a saved device is in range. Tapping
 * a new device saves it with a password; tapping a saved one connects and then Goto opens
 * DataActivity. A long press removes a device or resets its Wi-Fi password through MPPTClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dormeren.MpptF.Device;
using Java.Lang;
using Java.Util;

namespace Dormeren.MpptF.Droid
{
    [Activity(Label = "@string/device_activity", Theme = "@style/AppTheme", ResizeableActivity = true)]
    public class DeviceActivity : BaseActivity
    {
        private LinearLayout LayoutConfiged, LayoutNew;
        private ListView ListConfiged, ListNew;
        private Button SearchButton;

        /// <summary>
        /// Holds the result of the last scan. It is static so the nested adapter can read it, and
        /// it becomes an empty array when the scan returns null.
        /// </summary>
        private static IEnumerable<string> Hotspots { get; set; }

        private WiFiService WiFiService;

        /// <summary>
        /// List adapter whose items are SSID strings; each row shows the Id that DeviceInfo derives
        /// from the SSID, formatted into the wifi_deviceId string.
        /// </summary>
        class DeviceInfoAdapter : ArrayAdapter<string>
        {
            bool Colored;
            public DeviceInfoAdapter(Context context, bool colored = false) : base(context, Resource.Layout.device_activity_item)
            {
                Colored = colored;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var value = GetItem(position);
                var item = new Dormeren.MpptF.Device.DeviceInfo(value);
                var displayName = string.Format(Context.GetString(Resource.String.wifi_deviceId), item.Id);

                // The recycled row is reused when Android supplies one. The cast result is used
                // directly, so the item layout's root must be a TextView.
                convertView = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.device_activity_item, null, false);
                var textView = convertView as TextView;
                textView.Text = displayName;
                // Only the configured list is colored. SSIDs found in the last scan get the
                // primary color; the rest get white at alpha 128 of 255.
                if (Colored)
                {
                    if (DeviceActivity.Hotspots.Any(s => s == value))
                    {
                        textView.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimary)));
                    }
                    else
                    {
                        textView.SetTextColor(new Color(255, 255, 255, 128));
                    }
                }
                return convertView;
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The base class turns the up button on, and this screen turns it off again.
            SupportActionBar?.SetDisplayShowHomeEnabled(false);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(false);

            SetContentView(Resource.Layout.device_activity_content);
            Title = GetString(Resource.String.title_device);

            LayoutConfiged = FindViewById<LinearLayout>(Resource.Id.layoutConfiged);
            LayoutNew = FindViewById<LinearLayout>(Resource.Id.layoutNew);
            SearchButton = FindViewById<Button>(Resource.Id.btnSearch);

            ListConfiged = FindViewById<ListView>(Resource.Id.listConfiged);
            ListConfiged.ItemClick += ListConfiged_ItemClick;
            ListConfiged.ItemLongClick += ListConfiged_ItemLongClick;
            ListNew = FindViewById<ListView>(Resource.Id.listNew);
            ListNew.ItemClick += ListNew_ItemClick;
            ListNew.Adapter = new DeviceInfoAdapter(this);
            ListConfiged.Adapter = new DeviceInfoAdapter(this, true);
            SearchButton.Click += SearchButton_Click;
            WiFiService = new WiFiService(this);
            // Checks the current connection at start-up. If Wi-Fi is connected to a network whose
            // SSID maps to a known device type, DataActivity opens right away; otherwise a failure
            // toast is shown.
            RunOnUiThread(() => Goto());

        }

        #region ActionBar
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.language_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuLanguage:
                    ChangeLanguage();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        void ChangeLanguage()
        {
            // The current locale is captured before the list appears so the user's choice can be
            // compared with it.
            var lang = Resources.Configuration.Locale;
            Utils.ShowList(this, new string[] { "简体中文", "English" }, l =>
            {
                Locale loc = null;
                // Indexes 0 and 1 follow the order of the two list entries; any other index leaves
                // loc null and nothing changes.
                switch (l)
                {
                    case 0: loc = Locale.SimplifiedChinese; break;
                    case 1: loc = Locale.Us; break;
                }

                if (loc != null)
                {
                    // The app restarts only when the locale really changes. The activity is
                    // relaunched with ClearTask and NewTask, so every screen in the task is
                    // rebuilt under the new locale.
                    if (lang.Language != loc.Language || lang.Country != loc.Country)
                    {
                        LanguageUtil.ChangeAppLanguage(this, loc);
                        Intent intent = new Intent(this, GetType());
                        intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                        StartActivity(intent);
                    }
                }
            });
        }
        #endregion

        private void SearchButton_Click(object sender, EventArgs e)
        {
            // The task is not awaited; Refresh reports scan failures itself with a toast.
            Refresh().ConfigureAwait(false);
        }

        private void ListNew_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Adapter items come back as Java objects, so the SSID is recovered by casting to a
            // Java string.
            var current = ListNew.Adapter.GetItem(e.Position)?.JavaCast<Java.Lang.String>()?.ToString();
            Utils.ShowPrompt(this, GetString(Resource.String.dlg_input_password), GetString(Resource.String.txt_default_password), GetString(Resource.String.wifi_password), GetString(Resource.String.btn_ok), (password, ev) =>
            {
                // A blank password or one shorter than 8 characters is rejected, which matches the
                // WPA2 minimum passphrase length.
                if (!string.IsNullOrWhiteSpace(password) && password.Length >= 8)
                {
                    // The SSID is passed both as the first and third argument. The following
                    // refresh moves the device from the new list to the configured one.
                    WiFiService.AddOrUpdateDeviceInfo(current, password, current);
                    Refresh().ConfigureAwait(false);
                }
                else
                {
                    Utils.ShowFailed(this, GetString(Resource.String.promp_password_invalid), ToastLength.Short);
                }
            }, GetString(Resource.String.btn_cancel), (o, ev) =>
            {

            });
        }

        private void ListConfiged_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var current = ListConfiged.Adapter.GetItem(e.Position)?.JavaCast<Java.Lang.String>()?.ToString();
            if (string.IsNullOrWhiteSpace(current))
            {
                return;
            }

            var items = new List<string>();
            items.Add(GetString(Resource.String.wifi_remove));
            // The reset option is offered only for a device found in the last scan, since
            // resetting requires connecting to it. Menu index 1 therefore exists only in that
            // case.
            if (Hotspots.Any(s => s == current))
            {
                items.Add(GetString(Resource.String.wifi_resetpassword));
            }

            Utils.ShowList(this, items.ToArray(), no =>
            {
                if (no == 0)
                {
                    WiFiService.RemoveDeviceInfo(current);
                    Refresh().ConfigureAwait(false);
                }
                else if (no == 1)
                {
                    // The device is looked up again among the saved infos; if it is no longer
                    // there, nothing happens.
                    var device = WiFiService.GetDeviceInfos().FirstOrDefault(d => d.SSID == current);
                    if (device != null)
                    {
                        Utils.ShowPrompt(this, GetString(Resource.String.dlg_input_password), GetString(Resource.String.txt_default_password), GetString(Resource.String.wifi_password), GetString(Resource.String.btn_ok), (password, ev) =>
                        {
                            if (!string.IsNullOrWhiteSpace(password) && password.Length >= 8)
                            {
                                // The new password must pass the same 8-character rule before the
                                // device is contacted.
                                ResetPassword(device.SSID, password).ConfigureAwait(false);
                            }
                            else
                            {
                                Utils.ShowFailed(this, GetString(Resource.String.promp_password_invalid), ToastLength.Short);
                            }
                        }, GetString(Resource.String.btn_cancel), (o, ev) =>
                        {

                        }, defaultValue: device.SSID);
                    }
                }
            });
        }

        private void ListConfiged_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var current = ListConfiged.Adapter.GetItem(e.Position)?.JavaCast<Java.Lang.String>()?.ToString();
            ConnectToWiFi(current).ContinueWith(task =>
            {
                // A faulted connection attempt is treated like a failed one, staying on this
                // screen. The continuation runs on a pool thread, so Goto is posted to the UI thread.
                if (task.IsCompletedSuccessfully && task.Result == true)
                {
                    RunOnUiThread(() => Goto());
                }
            }).ConfigureAwait(false);
        }

        private async Task Refresh()
        {
            // Android returns Wi-Fi scan results only while location is on, so the user is asked
            // to enable it. Choosing OK opens location settings and ends this refresh; OnResume
            // runs Refresh again on return. Choosing Ignore continues with the scan.
            if (!WiFiService.IsLocationEnabled())
            {
                // The completion source turns the two dialog callbacks into one awaitable result:
                // true for OK and false for Ignore.
                var task = new TaskCompletionSource<bool>();
                Utils.ShowConfirm(this, GetString(Resource.String.txt_gps_title), GetString(Resource.String.txt_gps_detail),
                    GetString(Resource.String.btn_ok), (sender, result) =>
                    {
                        Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                        StartActivity(intent);
                        task.TrySetResult(true);
                    }, GetString(Resource.String.btn_ignore), (sender, result) =>
                    {
                        task.TrySetResult(false);
                    });
                if (await task.Task)
                {
                    return;
                }
            }
            // The loading dialog is dismissed after the try/catch, so it closes whether the scan
            // succeeds or throws.
            var loading = Utils.ShowLoading(this, GetString(Resource.String.promp_search), false);
            try
            {
                var deviceInfos = WiFiService.GetDeviceInfos();
                var hotspots = await WiFiService.GetHotSpots();
                Hotspots = hotspots ?? new string[0];
                // New devices are scanned SSIDs that start with MPPT and are not saved. For
                // example, a scan of {MPPT-A, MPPT-B, Home} with MPPT-A saved gives [MPPT-B].
                var news = Hotspots.Where(s => !deviceInfos.Any(d => d.SSID == s) && s.StartsWith("MPPT")).ToList();
                var listNew = ListNew.Adapter as DeviceInfoAdapter;
                listNew.Clear();
                listNew.AddAll(news);

                var listConfiged = ListConfiged.Adapter as DeviceInfoAdapter;
                listConfiged.Clear();
                // The configured list shows every saved device, in range or not; the adapter
                // colors each one using the Hotspots value just stored.
                listConfiged.AddAll(deviceInfos.Select(d => d.SSID).ToList());

                // Each list's height is set to fit all of its rows, so every row shows without the
                // list scrolling on its own.
                SetListViewHeightBasedOnChildren(ListNew);
                SetListViewHeightBasedOnChildren(ListConfiged);
            }
            catch (System.Exception)
            {
                Utils.ShowFailed(this, GetString(Resource.String.promp_search_failed), ToastLength.Short);
            }
            loading.Dismiss();
        }

        private void SetListViewHeightBasedOnChildren(ListView listView)
        {
            if (listView == null) return;
            var pAdapter = listView.Adapter;
            if (pAdapter == null)
            {
                return;
            }
            int totalHeight = 0;

            for (int i = 0; i < pAdapter.Count; i++)
            {
                // Each row is built and measured with a spec of 0 (UNSPECIFIED), which gives its
                // natural height.
                View listItem = pAdapter.GetView(i, null, listView);
                listItem.Measure(0, 0);
                totalHeight += listItem.MeasuredHeight;
            }
            var pLayoutParams = listView.LayoutParameters;
            // Rows plus dividers between them, e.g. 3 rows of 48 px with 1 px dividers give 146
            // px; an empty list gets 0.
            pLayoutParams.Height = totalHeight + (listView.DividerHeight * System.Math.Max(pAdapter.Count - 1, 0));
            listView.LayoutParameters = pLayoutParams;
        }

        private void Goto()
        {
            if (WiFiService.IsWiFiAvailable)
            {
                var wifiNetworkInfo = WiFiService.CurrentWiFiConnection;
                // A client is created only when none exists or the existing one points to another
                // address; the device address is the network's gateway. The new instance is not
                // stored here; the code reaches the client only through MPPTClient.Current.
                if (MPPTClient.Current == null || !MPPTClient.Current.DeviceIP.Equals(wifiNetworkInfo.Gateway))
                {
                    new MPPTClient(wifiNetworkInfo.Gateway);
                }

                var deviceInfo = new Dormeren.MpptF.Device.DeviceInfo(wifiNetworkInfo.SSID);
                // An SSID that DeviceInfo maps to NoCPU is treated as an unknown device, so
                // DataActivity opens only for a recognized type.
                if (deviceInfo.Type != Dormeren.MpptF.Device.DeviceInfo.DeviceType.NoCPU)
                {
                    var intent = new Intent(this, typeof(DataActivity));
                    intent.PutExtra(DataActivity.Param_DeviceName, wifiNetworkInfo.SSID);
                    StartActivity(intent);
                }
                else
                {
                    Utils.ShowFailed(this, GetString(Resource.String.promp_unknow_device), ToastLength.Short);
                }
            }
            else
            {
                Utils.ShowFailed(this, GetString(Resource.String.promp_wifi_connection_failed), ToastLength.Short);
            }
        }

        async Task<bool> ConnectToWiFi(string ssid)
        {
            // A connection is tried only for a non-blank SSID that appeared in the last scan;
            // otherwise false is returned with no message.
            if (!string.IsNullOrWhiteSpace(ssid) && Hotspots.Any(s => s == ssid))
            {
                if (WiFiService.IsWiFiAvailable)
                {
                    var current = WiFiService.CurrentWiFiConnection;
                    // When the phone is already on that network, the method succeeds without
                    // reconnecting.
                    if (current.SSID == ssid)
                    {
                        return true;
                    }
                }
                var loading = Utils.ShowLoading(this, GetString(Resource.String.promp_wifi_connecting), false);
                WiFiNetworkInfo wifiConnection = null;
                try
                {
                    // First throws if the SSID is not saved. That case, like any connection error,
                    // is caught and ends as a failure below.
                    var device = WiFiService.GetDeviceInfos().First(s => s.SSID == ssid);
                    wifiConnection = await WiFiService.ConnectToWiFi(device);
                }
                catch (System.Exception)
                {
                }
                loading.Dismiss();

                // Success requires the resulting connection to be on the requested SSID; a
                // connection to any other network counts as a failure.
                if (wifiConnection != null && wifiConnection.SSID == ssid)
                {
                    return true;
                }
                else
                {
                    Utils.ShowFailed(this, GetString(Resource.String.promp_wifi_connection_failed), ToastLength.Short);
                }
            }

            return false;
        }

        async Task ResetPassword(string ssid, string password)
        {
            // The device must be the current network before its password can be changed.
            if (await ConnectToWiFi(ssid))
            {
                var wifiNetworkInfo = WiFiService.CurrentWiFiConnection;
                if (MPPTClient.Current == null || !MPPTClient.Current.DeviceIP.Equals(wifiNetworkInfo.Gateway))
                {
                    new MPPTClient(wifiNetworkInfo.Gateway);
                }

                try
                {
                    // On success, the saved password is replaced, the lists reload and a success
                    // toast appears. A false result or an exception falls through to the failure
                    // toast.
                    var result = await MPPTClient.Current.ResetWifiPassword(password);
                    if (result)
                    {
                        WiFiService.AddOrUpdateDeviceInfo(ssid, password, ssid);
                        await Refresh();
                        Utils.ShowSuccess(this, GetString(Resource.String.promp_reset_succ), ToastLength.Short);

                        return;
                    }
                }
                catch (System.Exception)
                {
                }
                Utils.ShowFailed(this, GetString(Resource.String.promp_reset_failed), ToastLength.Short);
            }
            else
            {
                Utils.ShowFailed(this, GetString(Resource.String.promp_wifi_connection_failed), ToastLength.Short);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Running Refresh on every resume also repeats the scan after the user returns from
            // the location settings screen.
            Refresh().ConfigureAwait(false);
        }
    }
}
