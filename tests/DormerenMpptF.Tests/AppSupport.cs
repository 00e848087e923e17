using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AndroidHost;
using Xunit;

namespace DormerenMpptF.Tests
{
    /// <summary>The app on the host program, with device stand-ins in the air of a temp folder of its own.</summary>
    public sealed class Phone : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("mpptf-app-").FullName;
        readonly List<MpptDevice.Device> Devices = new();
        Host Host;

        /// <summary>The last printout.</summary>
        public string Screen { get; private set; } = "";

        public Phone()
        {
            DeviceFixture.SeedAir(AirFile);
            Environment.SetEnvironmentVariable("MPPTF_DATA", Path.Combine(Folder, "data"));
        }

        public string AirFile => Path.Combine(Folder, "air.txt");

        /// <summary>A device on 127.0.0.{host}, password 12345678, in the air.</summary>
        public MpptDevice.Device Device(string ssid, int host, int mpptError = 0, int invError = 0)
        {
            var device = DeviceFixture.StartDevice(ssid, "127.0.0." + host, mpptError, invError);
            Devices.Add(device);
            return device;
        }

        /// <summary>Starts the app (again, same data): the splash printout.</summary>
        public string Start(bool locationOff = false)
        {
            Host?.Dispose();
            Host = new Host(new HostOptions { LocationOff = locationOff });
            return Check(Screen = Host.Start());
        }

        /// <summary>Starts the app and grants the permissions: the device list.</summary>
        public string Open()
        {
            Start();
            return Do("dialog ok");
        }

        /// <summary>Runs the commands; returns all their printouts.</summary>
        public string Do(params string[] commands) => string.Concat(commands.Select(c => Check(Screen = Host.Run(c))));

        /// <summary>Runs the commands, then waits (0.2 s steps, up to 10 s) until their printouts hold the text.</summary>
        public string Until(string text, params string[] commands)
        {
            var all = Do(commands);
            for (var end = DateTime.UtcNow + Bounded.Limit; !all.Contains(text); all += Do("wait 0.2"))
                Assert.True(DateTime.UtcNow < end, $"not seen in time: {text}\n{all}");
            return all;
        }

        /// <summary>Waits the same way until the condition (on the screen or a device) holds.</summary>
        public void Until(Func<bool> condition, string what)
        {
            for (var end = DateTime.UtcNow + Bounded.Limit; !condition(); Do("wait 0.2"))
                Assert.True(DateTime.UtcNow < end, $"{what} not reached in time\n{Screen}");
        }

        /// <summary>Adds new device row N with the password typed into the prompt.</summary>
        public string Add(int row, string password = "12345678") => Do("item listNew " + row, "type editor " + password, "dialog ok");

        /// <summary>A device on 127.0.0.{host}, stored in the app with the password typed: the device list.</summary>
        public MpptDevice.Device Stored(string ssid, int host, string password = "12345678", int mpptError = 0, int invError = 0)
        {
            var device = Device(ssid, host, mpptError, invError);
            Open();
            Add(0, password);
            return device;
        }

        /// <summary>Joins stored device row N: its data screen.</summary>
        public string Connect(int row = 0) => Until("DataActivity", "item listConfiged " + row);

        /// <summary>Joins stored device row 0 and opens its parameter screen.</summary>
        public string Parameters()
        {
            Connect();
            return Until("ParamActivity", "tap btnGotoParamFix");
        }

        public void Dispose()
        {
            Host?.Dispose();
            foreach (var device in Devices) device.Stop();
            Directory.Delete(Folder, true);
        }

        static string Check(string printout)
        {
            Assert.False(printout.Contains("crash: "), printout);
            return printout;
        }

        static XElement Res(string file, string name) => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", file))
            .Root.Elements().Single(e => (string)e.Attribute("name") == name);

        /// <summary>The app's string (values/ Chinese, values-en/ English), formatted with the arguments.</summary>
        public static string S(string name, params object[] args) => string.Format(Res("values/strings.xml", name).Value, args);

        public static string En(string name) => Res("values-en/strings.xml", name).Value;

        /// <summary>The app's primary colour, as the printout gives it.</summary>
        public static string Primary => Res("values/colors.xml", "colorPrimary").Value;

        /// <summary>The device list's row text for a device id.</summary>
        public static string Row(string id) => S("wifi_deviceId", id);

        /// <summary>The rows of the list with this id in the last printout.</summary>
        public List<string> Rows(string list) =>
            Lines().SkipWhile(l => !l.Contains("ListView #" + list)).Skip(1).TakeWhile(l => l.StartsWith("[")).ToList();

        /// <summary>The line of the view with this id in the last printout, or null.</summary>
        public string View(string id) => Lines().FirstOrDefault(l => l.Contains("#" + id + " ") || l.EndsWith("#" + id));

        IEnumerable<string> Lines() => Screen.Split('\n').Select(l => l.Trim());

        /// <summary>The EditText or Spinner line of the parameter input with this id.</summary>
        public string Field(string id) => Lines().SkipWhile(l => !l.Contains("#" + id)).Skip(1)
            .First(l => l.StartsWith("EditText") || l.StartsWith("Spinner"));
    }
}
