using System;
using System.IO;
using System.Threading.Tasks;
using Dormeren.MpptF;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Xunit;

namespace DormerenMpptF.Tests
{
    public sealed class JobDevice : DeviceFixture
    {
        public JobDevice() : base("MPPT3A51", "127.0.0.51", mpptError: 0x41, invError: 0x000105) { }
    }

    /// <summary>One test per core job, through MPPTClient against the device stand-in.</summary>
    public class CoreJobTests : IClassFixture<JobDevice>
    {
        readonly JobDevice Fixture;
        readonly MpptDevice.Device Device;
        readonly MPPTClient Client;

        public CoreJobTests(JobDevice fixture)
        {
            Fixture = fixture;
            Device = fixture.Device;
            Client = new MPPTClient(Device.Address);
        }

        [Fact]
        public async Task ControllerReadings()
        {
            var data = await Client.MPPTDataRequest().WaitAsync(Bounded.Limit);
            Assert.InRange(data.BatteryVoltage, 12f, 15f);
            Assert.InRange(data.PVVoltage, 30f, 40f);
            Assert.True(Enum.IsDefined(data.WorkState));
            Assert.Equal(Error.BatteryUndervoltage | Error.BatteryOvercurrent, data.Error);
        }

        [Fact]
        public async Task InverterReadings()
        {
            var data = await Client.INVDataRequest().WaitAsync(Bounded.Limit);
            Assert.InRange(data.ACInputVoltage, 220f, 240f);
            Assert.Equal(220f, data.ACOutputVoltage);
            Assert.Equal(50f, data.ACOutputFrequency);
            Assert.Equal(INVError.GridVoltageException | INVError.GridInputOverLoad | INVError.SynchronousSignalLost, data.Error);
        }

        [Fact]
        public async Task LoadOutputOnAndOff()
        {
            var on = await Client.ControlRequest(SwitchParam.On, Output.On).WaitAsync(Bounded.Limit);
            Assert.Equal(Switch.On, on.Switch);
            Assert.True(Device.LoadOn);
            Assert.Equal(Switch.On, (await Client.ControlRequest().WaitAsync(Bounded.Limit)).Switch);
            Assert.True((await Client.MPPTDataRequest().WaitAsync(Bounded.Limit)).LoadCurrent > 0);

            var off = await Client.ControlRequest(SwitchParam.Off, Output.On).WaitAsync(Bounded.Limit);
            Assert.Equal(Switch.Off, off.Switch);
            Assert.False(Device.LoadOn);
            Assert.Equal(0f, (await Client.MPPTDataRequest().WaitAsync(Bounded.Limit)).LoadCurrent);
        }

        [Fact]
        public async Task ReadParameter()
        {
            Assert.Equal(Device.GetParam(ParamId.MPPTFloatingChargingVoltage),
                await Client.GetParamValue(ParamId.MPPTFloatingChargingVoltage).WaitAsync(Bounded.Limit));
        }

        [Fact]
        public async Task SetParameterAndRefuseOutOfRange()
        {
            Assert.Equal(12, await Client.SetParamValue(ParamId.BatteryCount, 12).WaitAsync(Bounded.Limit));
            Assert.Equal(12, Device.GetParam(ParamId.BatteryCount));
            Assert.Equal(12, await Client.GetParamValue(ParamId.BatteryCount).WaitAsync(Bounded.Limit));

            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => Client.SetParamValue(ParamId.BatteryCount, 25));
            Assert.Equal(12, Device.GetParam(ParamId.BatteryCount));
        }

        [Fact]
        public async Task ResetWifiPasswordThenReboot()
        {
            Assert.False(await Client.ResetWifiPassword("short").WaitAsync(Bounded.Limit));
            Assert.True(await Client.ResetWifiPassword("new-pass-51").WaitAsync(Bounded.Limit));
            await Bounded.Until(() => Device.Password == "new-pass-51");
            Assert.Equal(new[] { DeviceFixture.OtherLine, "MPPT3A51\tnew-pass-51\t127.0.0.51" }, File.ReadAllLines(Fixture.AirFile));
            // The reboot dropped the connection; the next request connects again.
            Assert.True((await Client.MPPTDataRequest().WaitAsync(Bounded.Limit)).BatteryVoltage > 0);
        }
    }
}
