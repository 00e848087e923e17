// Stand-in for the solar charge controller / inverter device (a device is not rebuilt): it answers
// the TCP protocol of MPPTClient from its own state. Written from the core's packet classes
// (DormerenMpptF/src/TcpProtocol): 0xAA header, type byte, little-endian fields, checksum.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dormeren.MpptF.TcpProtocol;
using Dormeren.MpptF.TcpProtocol.Command;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;

namespace MpptDevice;

// 设备替身：在 Address:8266 上监听，按协议应答；可在进程内启动（测试用）
public class Device : IDisposable
{
    public const int Port = 8266;

    // 数值参数的默认值；选项参数取第一个选项，除非这里列出
    static readonly Dictionary<ParamId, double> Defaults = new Dictionary<ParamId, double>
    {
        { ParamId.MPPTEqualizingChargingVoltage, 14.4 }, { ParamId.MPPTFloatingChargingVoltage, 13.8 },
        { ParamId.OutputTime, 24 }, { ParamId.MPPTChargingCurrent, 20 },
        { ParamId.UndervoltageProtectionVoltage, 10.8 }, { ParamId.UndervoltageRecoveryVoltage, 12.6 },
        { ParamId.CommunicationAddress, 24 }, { ParamId.BatteryCount, 1 }, { ParamId.InvertVoltage, 1 },
        { ParamId.INVOutputPower, 3000 }, { ParamId.INVBatteryCount, 2 },
        { ParamId.SingleBatteryOutputStopVoltage, 14.4 }, { ParamId.SingleBatteryInvertRecoveryVoltage, 10.5 },
    };
    static readonly object AirLock = new object();

    readonly object Sync = new object();
    readonly Dictionary<ParamId, double> Params = new Dictionary<ParamId, double>();
    readonly List<TcpClient> Clients = new List<TcpClient>();
    readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
    readonly string Ssid;
    readonly int MpptError, InvError;
    TcpListener Listener;
    string PendingPassword;

    public Device(string ssid, string password, IPAddress address, int mpptError = 0, int invError = 0)
    {
        (Ssid, Password, Address, MpptError, InvError) = (ssid, password, address, mpptError, invError);
        AirFile = Environment.GetEnvironmentVariable("MPPTF_AIR") ?? Path.Combine(Path.GetTempPath(), "mpptf-air.txt");
        foreach (ParamId id in Enum.GetValues(typeof(ParamId)))
            Params[id] = Defaults.TryGetValue(id, out var v) ? v
                : (id.GetParameterValidator() as ITypeParameter)?.ParameterTypes[0].Value ?? 0;
    }

    public IPAddress Address { get; }
    public string AirFile { get; }
    // 当前生效的WiFi密码（新密码在重启后生效）
    public string Password { get; private set; }
    // 负载输出是否打开
    public bool LoadOn { get; private set; }
    public double GetParam(ParamId id) { lock (Sync) return Params[id]; }

    public void Start()
    {
        Listener = new TcpListener(Address, Port);
        Listener.Start();
        WriteAir(Password);
        _ = AcceptLoop(Listener);
    }

    public void Stop() { Listener?.Stop(); DropClients(); }

    public void Dispose() => Stop();

    async Task AcceptLoop(TcpListener listener)
    {
        try
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                lock (Sync) Clients.Add(client);
                _ = Serve(client);
            }
        }
        catch { } // 已停止
    }

    // 一个连接上可有多个请求
    async Task Serve(TcpClient client)
    {
        try
        {
            var stream = client.GetStream();
            var head = new byte[2];
            while (true)
            {
                await stream.ReadExactlyAsync(head, 0, 1);
                if (head[0] != 0xAA) continue;
                await stream.ReadExactlyAsync(head, 1, 1);
                var request = NewRequest((CommandType)head[1]);
                if (request == null) continue;
                var data = new byte[request.Length];
                head.CopyTo(data, 0);
                await stream.ReadExactlyAsync(data, 2, data.Length - 2);
                // 密码紧跟在6字节包头之后，没有长度字段：取已到达的字节
                if (request is ResetWifiRequest)
                {
                    await Task.Delay(20);
                    var rest = new byte[256];
                    while (stream.DataAvailable)
                        data = data.Concat(rest.Take(await stream.ReadAsync(rest))).ToArray();
                }
                try { request.RawData = data; }
                catch (InvalidDataException) { continue; }
                var reply = Answer(request);
                if (reply != null)
                    await stream.WriteAsync(reply);
            }
        }
        catch { }
        finally
        {
            lock (Sync) Clients.Remove(client);
            client.Dispose();
        }
    }

    static Request NewRequest(CommandType type) => type switch
    {
        CommandType.MPPTDataRequest => new MPPTDataRequest(),
        CommandType.INVDataRequest => new INVDataRequest(),
        CommandType.ControlRequest => new ControlRequest(),
        CommandType.ParamQueryRequest => new ParamQueryRequest(0),
        CommandType.ParamFixRequest => new ParamFixRequest(ParamId.MPPTChargingCurrent, 0),
        CommandType.ResetWifiRequest => new ResetWifiRequest(null),
        CommandType.RebootRequest => new RebootRequest(),
        _ => null
    };

    byte[] Answer(Request request)
    {
        lock (Sync)
        {
            switch (request)
            {
                case INVDataRequest _: return InvData();
                case MPPTDataRequest _: return MpptData();
                case ControlRequest c:
                    if (c.Switch == SwitchParam.On) LoadOn = true;
                    else if (c.Switch == SwitchParam.Off) LoadOn = false;
                    return Packet(CommandType.ControlResponse, 6,
                        (2, 1, (int)(LoadOn ? Switch.On : Switch.Off)), (3, 1, (int)(LoadOn ? Output.On : Output.Off)), (4, 1, DeviceAddress));
                case ParamFixRequest f:
                    // 已有的参数保存收到的值
                    if (Params.ContainsKey(f.ParamId))
                        Params[f.ParamId] = f.Value;
                    return ParamReply(f.ParamId);
                case ParamQueryRequest q: return ParamReply(q.ParamId);
                case ResetWifiRequest w:
                    bool ok = w.Password?.Length >= 8;
                    if (ok) PendingPassword = w.Password;
                    return Packet(CommandType.ResetWifiResponse, 6, (2, 1, 0x00), (3, 1, ok ? 0xFF : 0x00));
                case RebootRequest _:
                    if (PendingPassword != null)
                    {
                        // 先写空中文件，Password改变时新密码已可连接
                        WriteAir(PendingPassword);
                        (Password, PendingPassword) = (PendingPassword, null);
                    }
                    DropClients();
                    return null;
                default: return null;
            }
        }
    }

    double P(ParamId id) => Params[id];
    static int D(double value) => (int)(value * 10); // 以0.1为单位
    int DeviceAddress => (int)P(ParamId.CommunicationAddress);
    double Wave(double period, double phase = 0) => Math.Sin(2 * Math.PI * Clock.Elapsed.TotalSeconds / period + phase);

    byte[] MpptData()
    {
        double battery = 13.5 + 1.1 * Wave(60), current = Math.Min(P(ParamId.MPPTChargingCurrent), 8 + 6 * Wave(45, 1));
        // 工作状态随电池电压与均充/浮充电压
        var state = battery >= P(ParamId.MPPTEqualizingChargingVoltage) ? WorkStatus.FloatingCharging
            : battery >= P(ParamId.MPPTFloatingChargingVoltage) ? WorkStatus.ConstantVoltageCharging
            : battery < P(ParamId.UndervoltageRecoveryVoltage) ? WorkStatus.ConstantCurrentCharging : WorkStatus.MPPT;
        double load = LoadOn ? 2 + 0.5 * Wave(30, 2) : 0;
        return Packet(CommandType.MPPTDataResponse, 20,
            (2, 2, D(battery)), (4, 2, D(current)), (6, 2, D(36 + 3 * Wave(90, 2))),
            (8, 2, D(battery * current)), (10, 2, D(25 + 3 * Wave(120))),
            (12, 2, 1234 + (int)(Clock.Elapsed.TotalSeconds / 360)), (14, 2, D(load)),
            (16, 1, (int)state), (17, 1, MpptError), (18, 1, DeviceAddress));
    }

    byte[] InvData()
    {
        double gridVoltage = 230 + 3 * Wave(70), power = 400 + 150 * Wave(50, 3);
        // 选项参数：输出电压 208/220/230/240V，频率 50/60Hz
        double voltage = new[] { 208, 220, 230, 240 }[(int)P(ParamId.InvertVoltage)], frequency = new[] { 50, 60 }[(int)P(ParamId.InvertFrequency)];
        return Packet(CommandType.INVDataResponse, 31,
            (2, 2, D(gridVoltage)), (4, 2, D(power / 0.9 / gridVoltage)), (6, 2, D(50 + 0.2 * Wave(40))),
            (8, 2, D(power / 0.9)), (10, 2, D(voltage)), (12, 2, D(power / voltage)),
            (14, 2, D(frequency)), (16, 2, D(power)), (18, 2, D(0.9)),
            (20, 2, (int)(power / Math.Max(1, P(ParamId.INVOutputPower)) * 1000)), (22, 2, D(35 + 4 * Wave(100))),
            (26, 3, InvError), (29, 1, DeviceAddress));
    }

    byte[] ParamReply(ParamId id) => Packet(CommandType.ParamResponse, 9,
        (2, 1, (int)id), (3, 4, (int)(uint)Math.Round(Params.GetValueOrDefault(id) * 1000)), (7, 1, DeviceAddress));

    // 组包：字段小端，校验和为包头与校验和之间字节和的低字节
    static byte[] Packet(CommandType type, int length, params (int Offset, int Count, int Value)[] fields)
    {
        var bytes = new byte[length];
        bytes[0] = 0xAA;
        bytes[1] = (byte)type;
        foreach (var f in fields)
            for (int i = 0; i < f.Count; i++)
                bytes[f.Offset + i] = (byte)(f.Value >> (8 * i));
        bytes[length - 1] = (byte)bytes.Skip(1).Take(length - 2).Sum(b => b);
        return bytes;
    }

    void DropClients()
    {
        lock (Sync)
        {
            foreach (var client in Clients.ToArray()) client.Dispose();
            Clients.Clear();
        }
    }

    // 空中文件：每行一个热点 SSID<TAB>密码<TAB>地址；只替换本机一行
    void WriteAir(string password)
    {
        lock (AirLock)
        {
            var lines = File.Exists(AirFile) ? File.ReadAllLines(AirFile).ToList() : new List<string>();
            var line = $"{Ssid}\t{password}\t{Address}";
            int index = lines.FindIndex(l => l.Split('\t')[0] == Ssid);
            if (index >= 0) lines[index] = line;
            else lines.Add(line);
            File.WriteAllLines(AirFile, lines);
        }
    }
}
