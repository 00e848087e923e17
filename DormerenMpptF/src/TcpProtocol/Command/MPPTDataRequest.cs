/*
 * Builds the six-byte request for MPPT readings. The constructor zeroes bytes 2 to 4, and an
 * optional device address in byte 4 can then be set to target one unit.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class MPPTDataRequest : Request
    {
        public override CommandType Type => CommandType.MPPTDataRequest;

        public override int Length => 6;

        protected override bool HasCheckSum => true;

        public MPPTDataRequest() : base()
        {
            // These writes give every field a defined zero before any caller changes the address.
            this.NC = 0;
            this.NC2 = 0;
            this.DeviceAddress = 0;
        }

        public uint NC { get => ReadUInt(2, 1, true); set => WriteUInt(value, 2, 1, true); }
        public uint NC2 { get => ReadUInt(3, 1, true); set => WriteUInt(value, 3, 1, true); }
        /// <summary>
        /// 通讯地址，范围0 ~ 23，支持联网模式下控制指定光伏机
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public uint DeviceAddress
        {
            get => ReadUInt(4, 1, true);
            set
            {
                // The value is a uint and can never be below zero, so only values above 23 throw;
                // 24, for example, is refused before anything is written.
                if (value < 0 || value > 23) throw new ArgumentOutOfRangeException(nameof(DeviceAddress), value, "设备地址值应在0-23范围内");
                WriteUInt(value, 4, 1, true);
            }
        }
    }
}
