// Stand-in for Mono.Android's Android.Net.Wifi, written only for what the app calls. The hotspots in
// the air are the lines of the air file (env MPPTF_AIR, default mpptf-air.txt in the system temp
// folder): SSID<TAB>password<TAB>address. A joined hotspot's address is the gateway.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Android.Net.Wifi
{
    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>Quoted, as Android gives it ("\"MPPT3A01\""), or &lt;unknown ssid&gt;.</summary>
        public string SSID { get; internal set; }
        public string BSSID { get; internal set; }
        public int IpAddress { get; internal set; }
        public int NetworkId { get; internal set; }
    }

    /// <summary>Addresses as Android gives them: the first octet in the lowest byte.</summary>
    public class DhcpInfo : Java.Lang.Object
    {
        public int IpAddress { get; internal set; }
        public int Netmask { get; internal set; }
        public int Gateway { get; internal set; }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        /// <summary>Quoted, as on Android.</summary>
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public int NetworkId { get; set; } = -1;
    }

    public class WifiManager : Java.Lang.Object
    {
        private readonly Dictionary<int, WifiConfiguration> networks = new Dictionary<int, WifiConfiguration>();
        private List<ScanResult> scanResults;
        private (string Ssid, IPAddress Gateway, int NetworkId)? joined;
        private int lastEnabled = -1;

        internal WifiManager() { }

        public bool IsWifiEnabled => true;

        /// <summary>Reads the air file now.</summary>
        public bool StartScan()
        {
            scanResults = Air().Select(h => new ScanResult { Ssid = h.Ssid }).ToList();
            return true;
        }

        public IList<ScanResult> ScanResults
        {
            get
            {
                if (scanResults == null) StartScan();
                return scanResults;
            }
        }

        public WifiInfo ConnectionInfo => joined is var (ssid, gateway, id)
            ? new WifiInfo { SSID = $"\"{ssid}\"", BSSID = Bssid(ssid), IpAddress = Phone(gateway), NetworkId = id }
            : new WifiInfo { SSID = "<unknown ssid>", NetworkId = -1 };

        public DhcpInfo DhcpInfo => joined is var (_, gateway, _)
            ? new DhcpInfo { IpAddress = Phone(gateway), Netmask = ToInt(IPAddress.Parse("255.255.255.0")), Gateway = ToInt(gateway) }
            : new DhcpInfo();

        public int AddNetwork(WifiConfiguration config)
        {
            var id = networks.Count + 1;
            networks[id] = new WifiConfiguration { Ssid = config.Ssid, PreSharedKey = config.PreSharedKey, NetworkId = id };
            return id;
        }

        /// <summary>Joins when the SSID is in the air and the password matches; else the phone is not joined.</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            if (!networks.TryGetValue(netId, out var config)) return false;
            lastEnabled = netId;
            if (attemptConnect) Join(config);
            return true;
        }

        public bool Disconnect()
        {
            joined = null;
            return true;
        }

        public bool Reconnect()
        {
            if (joined == null && networks.TryGetValue(lastEnabled, out var config)) Join(config);
            return true;
        }

        private void Join(WifiConfiguration config)
        {
            var hotspot = Air().FirstOrDefault(h => h.Ssid == config.Ssid?.Trim('"'));
            joined = hotspot.Ssid != null && hotspot.Password == config.PreSharedKey?.Trim('"') && IPAddress.TryParse(hotspot.Address, out var gateway)
                ? (hotspot.Ssid, gateway, config.NetworkId)
                : ((string, IPAddress, int)?)null;
        }

        /// <summary>The phone's own address: the gateway's /24 with host part 200 (201 when the gateway has 200).</summary>
        private static int Phone(IPAddress gateway)
        {
            var bytes = gateway.GetAddressBytes();
            bytes[3] = (byte)(bytes[3] == 200 ? 201 : 200);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>A fixed made-up BSSID per SSID.</summary>
        private static string Bssid(string ssid)
        {
            uint hash = 2166136261;
            foreach (var c in ssid) hash = (hash ^ c) * 16777619;
            return "02:00:" + string.Join(":", BitConverter.GetBytes(hash).Select(b => b.ToString("x2")));
        }

        private static int ToInt(IPAddress address) => BitConverter.ToInt32(address.GetAddressBytes(), 0);

        private static List<(string Ssid, string Password, string Address)> Air()
        {
            var path = Environment.GetEnvironmentVariable("MPPTF_AIR");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "mpptf-air.txt");
            try
            {
                using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                return reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r').Split('\t')).Where(f => f[0].Length > 0)
                    .Select(f => (f[0], f.Length > 1 ? f[1] : "", f.Length > 2 ? f[2] : "")).ToList();
            }
            catch (IOException)
            {
                return new List<(string, string, string)>();
            }
        }
    }
}
