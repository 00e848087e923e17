using System;
using System.IO;
using System.Threading.Tasks;
using Dormeren.MpptF;
using Dormeren.MpptF.TcpProtocol.Command;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;
using Xunit;
using DeviceType = Dormeren.MpptF.Device.DeviceInfo.DeviceType;

namespace DormerenMpptF.Tests
{
    public sealed class RuleDevice : DeviceFixture
    {
        public RuleDevice() : base("MPPT1A52", "127.0.0.52") { }
    }

    /// <summary>The rules the core jobs rest on.</summary>
    public class CoreRuleTests : IClassFixture<RuleDevice>
    {
        const string SilentAddress = "127.0.0.53";
        readonly MpptDevice.Device Device;

        public CoreRuleTests(RuleDevice fixture) => Device = fixture.Device;

        static MemoryStream Bytes(string hex) => new MemoryStream(Convert.FromHexString(hex));

        /// <summary>
        /// The checksum is the low byte of the sum of the bytes from the type byte to the last data
        /// byte, as the hex traces below show.
        /// </summary>
        [Fact]
        public void ChecksumIsTheLowByteOfTheSumBetweenHeaderAndChecksum()
        {
            // DD + 01 + 02 + FF = 0x1DF
            var response = new ControlResponse(Bytes("AADD0102FFDF"));
            Assert.Equal(0xDFu, response.CheckSum);
            Assert.Equal(Switch.Off, response.Switch);
            Assert.Equal(Output.None, response.Output);
            // CA + 17 + C0 C6 2D 00 (3000 x 1000, little-endian) + 00 = 0x294
            Assert.Equal(Convert.FromHexString("AACA17C0C62D000094"), new ParamFixRequest(ParamId.INVOutputPower, 3000).RawData);
        }

        /// <summary>
        /// Each case breaks one rule: one byte short, a first byte of AB instead of AA, a type byte
        /// of BB where a control response has DD, and a checksum of DE instead of DF.
        /// </summary>
        [Theory]
        [InlineData("AADD0102FF", "数据长度不够")]
        [InlineData("ABDD0102FFDF", "不是有效的数据包")]
        [InlineData("AABB0102FFDF", "指定的数据流与当前包定义不匹配")]
        [InlineData("AADD0102FFDE", "校验和验证失败")]
        public void InitRefuses(string hex, string message)
        {
            Assert.Equal(message, Assert.Throws<InvalidDataException>(() => new ControlResponse(Bytes(hex))).Message);
        }

        /// <summary>
        /// The digit after "MPPT" selects the type and the rest is the id; an unknown digit gives
        /// NoCPU but still yields an id, and an SSID without the prefix gives none.
        /// </summary>
        [Theory]
        [InlineData("MPPT3ABC", DeviceType.MPPTINV, "ABC")]
        [InlineData("MPPT9X", DeviceType.NoCPU, "X")]
        [InlineData("HomeNet", DeviceType.NoCPU, null)]
        public void DeviceInfoParsesTheSsid(string ssid, DeviceType type, string id)
        {
            var info = new Dormeren.MpptF.Device.DeviceInfo(ssid);
            Assert.Equal(type, info.Type);
            Assert.Equal(id, info.Id);
        }

        [Theory]
        [InlineData(ParamId.BatteryType, 3, true)]
        [InlineData(ParamId.BatteryType, 5, false)]
        [InlineData(ParamId.BatteryCount, 20, true)]
        [InlineData(ParamId.BatteryCount, 21, false)]
        [InlineData(ParamId.INVOutputPower, 99999, true)]
        public void ValidatorChecks(ParamId id, double value, bool accepted)
        {
            Assert.Equal(accepted, id.GetParameterValidator().CheckValue(value));
        }

        [Fact]
        public async Task SilentDeviceFailsTheRequestAndTheQueueGoesOn()
        {
            using (var silent = new SilentDevice(SilentAddress))
            {
                var request = new MPPTClient(silent.Address).MPPTDataRequest();
                // Ended fails the test if the request has not ended within 10 s, so a read that
                // never times out cannot hang the test.
                await Bounded.Ended(request);
                // The read times out; the caller sees it as a cancellation (the async method turns
                // the OperationCanceledException it gets into a cancelled task).
                await Assert.ThrowsAnyAsync<Exception>(() => request);
            }
            // After the silent listener is gone, a request to the fixture device must still be
            // answered, which shows that the failed request did not block the client's queue.
            var client = new MPPTClient(Device.Address);
            Assert.Equal(Device.GetParam(ParamId.BatteryCount), await client.GetParamValue(ParamId.BatteryCount).WaitAsync(Bounded.Limit));
        }
    }
}
