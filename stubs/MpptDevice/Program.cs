// Stand-in for the solar charge controller / inverter device (a device is not rebuilt): the console
// start of Device.cs, which is written from the core's packet classes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using MpptDevice;

var o = new Dictionary<string, string>
{
    ["--ssid"] = "MPPT3A01", ["--password"] = "12345678", ["--address"] = "127.0.0.2", ["--mppt-error"] = "0", ["--inv-error"] = "0"
};
for (int i = 0; i < args.Length; i += 2)
{
    if (!o.ContainsKey(args[i]) || i + 1 == args.Length)
    {
        Console.Error.WriteLine("usage: --ssid MPPT3A01 --password 12345678 --address 127.0.0.2 [--mppt-error N] [--inv-error N]");
        return 2;
    }
    o[args[i]] = args[i + 1];
}
// 故障位：十进制或 0x 开头的十六进制
int Number(string s) => s.StartsWith("0x") ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);
using var device = new Device(o["--ssid"], o["--password"], IPAddress.Parse(o["--address"]), Number(o["--mppt-error"]), Number(o["--inv-error"]));
device.Start();
Console.WriteLine($"{o["--ssid"]} listening on {device.Address}:{Device.Port}, air file {device.AirFile}");
// 运行到 Ctrl+C 或 SIGTERM；标准输入关闭时不退出
var done = new ManualResetEventSlim();
using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.Set(); });
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
done.Wait();
return 0;
