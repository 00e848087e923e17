/*
 * Decodes a 31-byte inverter status reply. Each property reads its own fixed offset in the
 * received frame whenever it is accessed, so the properties can be read in any order. Most
 * readings are two-byte raw counts divided by 10. The fault field is three bytes wide and is
 * assembled by hand into an INVError flag set.
 */
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System;
using System.IO;
using System.Linq;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class INVDataResponse : Response
    {
        public override CommandType Type => CommandType.INVDataResponse;

        /// <summary>
        /// The fields read below run from offset 2 to offset 29 of these 31 bytes.
        /// </summary>
        public override int Length => 31;

        protected override bool HasCheckSum => true;

        public INVDataResponse(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// 以0.1V为单位
        /// </summary>
        public float ACInputVoltage => ReadUInt(2, 2, true) / 10f;
        /// <summary>
        /// 以0.1A为单位
        /// </summary>
        public float ACInputCurrent => ReadUInt(4, 2, true) / 10f;
        /// <summary>
        /// 以0.1Hz为单位
        /// </summary>
        public float ACInputFrequency => ReadUInt(6, 2, true) / 10f;
        /// <summary>
        /// 以0.1W为单位
        /// </summary>
        public float ACInputPower => ReadUInt(8, 2, true) / 10f;
        /// <summary>
        /// 以0.1V为单位
        /// </summary>
        public float ACOutputVoltage => ReadUInt(10, 2, true) / 10f;
        /// <summary>
        /// 以0.1A为单位
        /// </summary>
        public float ACOutputCurrent => ReadUInt(12, 2, true) / 10f;
        /// <summary>
        /// 以0.1Hz为单位
        /// </summary>
        public float ACOutputFrequency => ReadUInt(14, 2, true) / 10f;
        /// <summary>
        /// 以0.1W为单位
        /// </summary>
        public float ACOutputPower => ReadUInt(16, 2, true) / 10f;
        /// <summary>
        /// 以0.1为单位
        /// </summary>
        public float PowerFactor => ReadUInt(18, 2, true) / 10f;
        /// <summary>
        /// 以千分位为单位
        /// </summary>
        public float PowerOutputRate => ReadUInt(20, 2, true) / 10f;
        /// <summary>
        /// 以0.1摄氏度为单位(允许负值)
        /// </summary>
        public float Temperature => (float)ReadInt(22, 2, true) / 10;
        /// <summary>
        /// NC，未知用途
        /// </summary>
        public uint NC => ReadUInt(24, 2, true);
        /// <summary>
        /// 故障，以位为单位，共24位0为正常
        /// </summary>
        public INVError Error
        {
            get
            {
                // Setting the position directly means the result does not depend on where earlier
                // reads left the buffer.
                this.Buffer.Position = 26;
                var bytes = new byte[3];
                // If fewer than three bytes can be read, the getter reports INVError.None, so a
                // short frame looks the same as a fault-free one.
                if (this.Buffer.Read(bytes, 0, 3) == 3)
                {
                    if (!BitConverter.IsLittleEndian) bytes = bytes.Reverse().ToArray();
                    // A zero fourth byte pads the 24-bit field so that ToUInt32 can read it. On a
                    // little-endian host the first byte is the least significant: bytes 01 02 00
                    // give 0x000201, which is GridVoltageException combined with HostLost.
                    return (INVError)BitConverter.ToUInt32(bytes.Concat(new byte[1]).ToArray(), 0);
                }
                else
                    return INVError.None;
            }
        }
        /// <summary>
        /// 余量0xFF
        /// </summary>
        public uint DeviceAddress => ReadUInt(29, 1, true);
    }
}
