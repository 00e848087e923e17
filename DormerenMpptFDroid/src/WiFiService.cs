/*
 * Implements the app's WiFi service on Android. Network state comes from the system WifiManager,
 * fetched again on each use, and saved devices live in a private shared-preferences file keyed by
 * SSID. ConnectToWiFi looks up the saved password for the chosen device, adds a network
 * configuration, and disconnects and reconnects to it. It then checks the connection every 500 ms
 * until it reports that SSID or the tries run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.Net.Wifi;
using Dormeren.MpptF.Device;

namespace Dormeren.MpptF.Droid
{
    /// <summary>
    /// 使用Android WifiManager的WiFi服务，已保存的设备存放在SharedPreferences中
    /// </summary>
    public class WiFiService : IWiFiService
    {
        /// <summary>
        /// 连接热点的最长等待次数，每次500毫秒
        /// </summary>
        private const int ConnectRetries = 10;
        private readonly Context Context;

        public WiFiService(Context context)
        {
            Context = context;
        }

        private WifiManager WifiManager => (WifiManager)Context.GetSystemService(Context.WifiService);

        /// <summary>
        /// 设备SSID为键，值为“名称\t密码”
        /// </summary>
        private ISharedPreferences Devices => Context.GetSharedPreferences(typeof(WiFiService).FullName, FileCreationMode.Private);

        public bool IsWifiEnabled => WifiManager.IsWifiEnabled;

        public bool IsWiFiAvailable => IsWifiEnabled && WifiManager.ConnectionInfo?.NetworkId != -1;

        public WiFiNetworkInfo CurrentWiFiConnection
        {
            get
            {
                var info = WifiManager.ConnectionInfo;
                var dhcp = WifiManager.DhcpInfo;
                return new WiFiNetworkInfo
                {
                    // Android的SSID带有引号
                    SSID = info.SSID?.Trim('"'),
                    BSSID = info.BSSID,
                    IP = ToIPAddress(dhcp.IpAddress),
                    Mask = ToIPAddress(dhcp.Netmask),
                    Gateway = ToIPAddress(dhcp.Gateway)
                };
            }
        }

        /// <summary>
        /// The DHCP ints keep the first octet in the low byte, so on a little-endian device
        /// 0x0104A8C0 gives bytes C0 A8 04 01, which is 192.168.4.1.
        /// </summary>
        private static IPAddress ToIPAddress(int address) => new IPAddress(BitConverter.GetBytes(address));

        /// <summary>
        /// 位置服务是否开启，扫描热点需要
        /// </summary>
        public bool IsLocationEnabled()
        {
            var locationManager = (LocationManager)Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
        }

        public Task<IEnumerable<string>> GetHotSpots()
        {
            WifiManager.StartScan();
            // ScanResults holds the last finished scan, not the one just started. SSIDs seen from
            // several access points appear once, and networks with an empty SSID are dropped.
            return Task.FromResult<IEnumerable<string>>(WifiManager.ScanResults.Select(r => r.Ssid).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList());
        }

        public IEnumerable<DeviceInfo> GetDeviceInfos()
        {
            return Devices.All.OrderBy(d => d.Key).Select(d =>
            {
                var values = d.Value.ToString().Split('\t');
                // A value saved as name, tab, password splits into Name and Password; the SSID key
                // fills both the constructor argument and SSID.
                return new DeviceInfo(d.Key) { SSID = d.Key, Name = values[0], Password = values[1] };
            }).ToList();
        }

        public void AddOrUpdateDeviceInfo(string name, string password, string ssid)
        {
            // Saving an SSID that is already stored replaces its name and password.
            Devices.Edit().PutString(ssid, name + "\t" + password).Apply();
        }

        public void RemoveDeviceInfo(string ssid)
        {
            Devices.Edit().Remove(ssid).Apply();
        }

        public async Task<WiFiNetworkInfo> ConnectToWiFi(DeviceInfo deviceInfo)
        {
            // The password comes from the saved entry, not the argument; an SSID that is not saved
            // makes First throw InvalidOperationException.
            var device = GetDeviceInfos().First(d => d.SSID == deviceInfo.SSID);
            // Android expects the SSID and passphrase of a WifiConfiguration to be wrapped in
            // double quotes when given as text.
            var networkId = WifiManager.AddNetwork(new WifiConfiguration { Ssid = $"\"{device.SSID}\"", PreSharedKey = $"\"{device.Password}\"" });
            WifiManager.Disconnect();
            WifiManager.EnableNetwork(networkId, true);
            WifiManager.Reconnect();
            // 等待连接到该热点，超时返回null
            for (int i = 0; i < ConnectRetries; i++)
            {
                if (IsWiFiAvailable && CurrentWiFiConnection.SSID == device.SSID)
                    return CurrentWiFiConnection;
                await Task.Delay(500);
            }
            return null;
        }
    }
}
