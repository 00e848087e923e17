/*
 * Decodes a 20-byte MPPT status reply. Each property reads a fixed offset on access. Voltage,
 * current and temperature are divided by 10, while Power and TotalEnergy come back as raw counts
 * in the 0.1 units noted on them.
 */
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System.IO;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class MPPTDataResponse : Response
    {
        public override CommandType Type => CommandType.MPPTDataResponse;

        public override int Length => 20;

        protected override bool HasCheckSum => true;

        public MPPTDataResponse(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// 以0.1V为单位
        /// </summary>
        public float BatteryVoltage => ((float)ReadUInt(2, 2, true)) / 10;
        /// <summary>
        /// 以0.1A为单位
        /// </summary>
        public float ChargingCurrent => ((float)ReadUInt(4, 2, true)) / 10;
        /// <summary>
        /// 以0.1V为单位
        /// </summary>
        public float PVVoltage => ((float)ReadUInt(6, 2, true)) / 10;
        /// <summary>
        /// 输出功率，以0.1W为单位
        /// </summary>
        public uint Power => ReadUInt(8, 2, true);
        /// <summary>
        /// The raw count is read as signed, so a count of -25 gives -2.5.
        /// </summary>
        public float Temperature => ((float)ReadInt(10, 2, true)) / 10;
        /// <summary>
        /// 以0.1kWh为单位
        /// </summary>
        public uint TotalEnergy => ReadUInt(12, 2, true);
        /// <summary>
        /// 暂无用途
        /// </summary>
        public float LoadCurrent => ((float)ReadUInt(14, 2, true)) / 10;
        /// <summary>
        /// A byte with no named WorkStatus member, such as 0x05, still casts, giving an unnamed
        /// enum value.
        /// </summary>
        public WorkStatus WorkState => (WorkStatus)ReadUInt(16, 1, true);
        /// <summary>
        /// 以8位为单位，共8位，0为正常，其他分别对应电池低压，电池高压，系统过温，PV高压，输出过流，输出短路，电池过流
        /// </summary>
        public Error Error => (Error)ReadUInt(17, 1, true);
        /// <summary>
        /// 余量0xFF
        /// </summary>
        public uint DeviceAddress => ReadUInt(18, 1, true);
    }
}
