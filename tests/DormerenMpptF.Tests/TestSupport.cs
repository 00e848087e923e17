using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// The tests share MPPTClient's static connection and the loopback ports: none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DormerenMpptF.Tests
{
    /// <summary>
    /// The device stand-in, started in-process on a loopback address of the test class's own, with
    /// the air file in a temporary folder that already holds another hotspot's line.
    /// </summary>
    public abstract class DeviceFixture : IDisposable
    {
        public const string OtherLine = "HomeNet\thome-pass\t127.0.0.99";
        public readonly string Folder = Directory.CreateTempSubdirectory("mpptf-tests-").FullName;
        public readonly MpptDevice.Device Device;

        protected DeviceFixture(string ssid, string address)
        {
            SeedAir(Path.Combine(Folder, "air.txt"));
            Device = StartDevice(ssid, address);
        }

        /// <summary>Points MPPTF_AIR at the file, which then holds only another hotspot's line.</summary>
        public static void SeedAir(string airFile)
        {
            Environment.SetEnvironmentVariable("MPPTF_AIR", airFile);
            File.WriteAllText(airFile, OtherLine + "\n");
        }

        /// <summary>A started device on the address, password 12345678: it writes its line into the air.</summary>
        public static MpptDevice.Device StartDevice(string ssid, string address, int mpptError = 0, int invError = 0)
        {
            var device = new MpptDevice.Device(ssid, "12345678", IPAddress.Parse(address), mpptError, invError);
            device.Start();
            return device;
        }

        public void Dispose()
        {
            Device.Stop();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>A device that accepts connections and never answers.</summary>
    public sealed class SilentDevice : IDisposable
    {
        readonly TcpListener Listener;
        readonly List<TcpClient> Held = new List<TcpClient>();

        public SilentDevice(string address)
        {
            Address = IPAddress.Parse(address);
            Listener = new TcpListener(Address, 8266);
            Listener.Start();
            _ = Task.Run(async () =>
            {
                try { while (true) Held.Add(await Listener.AcceptTcpClientAsync()); }
                catch { }
            });
        }

        public IPAddress Address { get; }

        public void Dispose()
        {
            Listener.Stop();
            foreach (var client in Held.ToArray()) client.Dispose();
        }
    }

    static class Bounded
    {
        public static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);

        /// <summary>Waits for the task to end (whatever its outcome) or fails the test after the limit.</summary>
        public static async Task Ended(Task task) =>
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Limit)));
    }
}
