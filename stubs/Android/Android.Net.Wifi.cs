// Stand-in for Mono.Android's Android.Net.Wifi, written only for what the app calls. The hotspots are the
// air file's lines (env MPPTF_AIR): SSID<TAB>password<TAB>address; the joined one's address is the gateway.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Android.Net.Wifi;

public class ScanResult : Java.Lang.Object { public string Ssid { get; set; } }

public class WifiInfo : Java.Lang.Object
{
    // Quoted, as Android gives it ("\"MPPT3A01\""), or <unknown ssid>.
    public string SSID { get; internal set; }
    public string BSSID { get; internal set; }
    public int NetworkId { get; internal set; }
}

// Addresses as Android gives them: the first octet in the lowest byte.
public class DhcpInfo : Java.Lang.Object
{
    public int IpAddress { get; internal set; }
    public int Netmask { get; internal set; }
    public int Gateway { get; internal set; }
}

public class WifiConfiguration : Java.Lang.Object
{
    public string Ssid { get; set; }
    public string PreSharedKey { get; set; }
    public int NetworkId { get; set; } = -1;
}

public class WifiManager : Java.Lang.Object
{
    readonly List<WifiConfiguration> networks = new();
    List<ScanResult> scanResults;
    (string Ssid, IPAddress Gateway, int NetworkId)? joined;
    int lastEnabled = -1;

    internal WifiManager() { }

    public bool IsWifiEnabled => true;

    // Reads the air file now; finds nothing while location is off, as on Android 9.
    public bool StartScan()
    {
        scanResults = Air().Where(h => StandIn.LocationOn).Select(h => new ScanResult { Ssid = h[0] }).ToList();
        return true;
    }

    public IList<ScanResult> ScanResults => scanResults ?? (StartScan() ? scanResults : null);

    public WifiInfo ConnectionInfo => joined is var (ssid, gateway, id)
        ? new WifiInfo { SSID = $"\"{ssid}\"", BSSID = "02:00:00:00:00:01", NetworkId = id }
        : new WifiInfo { SSID = "<unknown ssid>", NetworkId = -1 };

    public DhcpInfo DhcpInfo => joined is var (_, gateway, _)
        ? new DhcpInfo { IpAddress = Phone(gateway), Netmask = 0x00FFFFFF, Gateway = BitConverter.ToInt32(gateway.GetAddressBytes()) }
        : new DhcpInfo();

    public int AddNetwork(WifiConfiguration config)
    {
        networks.Add(new WifiConfiguration { Ssid = config.Ssid, PreSharedKey = config.PreSharedKey, NetworkId = networks.Count + 1 });
        return networks.Count;
    }

    // Joins when the SSID is in the air and the password matches; else the phone is not joined.
    public bool EnableNetwork(int netId, bool attemptConnect)
    {
        if (netId < 1 || netId > networks.Count) return false;
        lastEnabled = netId;
        if (attemptConnect) Join(networks[netId - 1]);
        return true;
    }

    public bool Disconnect() => (joined = null) == null;

    public bool Reconnect()
    {
        if (joined == null && lastEnabled > 0) Join(networks[lastEnabled - 1]);
        return true;
    }

    void Join(WifiConfiguration config)
    {
        var hotspot = Air().FirstOrDefault(h => h[0] == config.Ssid?.Trim('"') && h[1] == config.PreSharedKey?.Trim('"'));
        joined = hotspot != null && IPAddress.TryParse(hotspot[2], out var gateway) ? (hotspot[0], gateway, config.NetworkId) : null;
    }

    // The phone's own address: the gateway's /24 with host part 200 (201 when the gateway has 200).
    static int Phone(IPAddress gateway)
    {
        var bytes = gateway.GetAddressBytes();
        bytes[3] = (byte)(bytes[3] == 200 ? 201 : 200);
        return BitConverter.ToInt32(bytes);
    }

    // The air file's lines as [SSID, password, address].
    static List<string[]> Air()
    {
        var path = Environment.GetEnvironmentVariable("MPPTF_AIR");
        try
        {
            using var reader = new StreamReader(new FileStream(string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "mpptf-air.txt") : path,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
            return reader.ReadToEnd().Split('\n').Select(l => (l.TrimEnd('\r') + "\t\t").Split('\t')).Where(f => f[0].Length > 0).ToList();
        }
        catch (IOException)
        {
            return new();
        }
    }
}
