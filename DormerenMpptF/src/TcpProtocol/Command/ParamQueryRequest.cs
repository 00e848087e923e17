/*
 * Builds the nine-byte frame that asks for one parameter. The parameter code goes in byte 2 and
 * the device address in byte 7. ParamFixRequest reuses this layout and adds the value in bytes 3
 * to 6.
 */
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class ParamQueryRequest : Request
    {
        public override CommandType Type => CommandType.ParamQueryRequest;

        public override int Length => 9;

        protected override bool HasCheckSum => true;

        public ParamQueryRequest(ParamId paramId)
        {
            this.ParamId = paramId;
        }

        /// <summary>
        /// The setter is protected, so the code is fixed at construction by this class or a
        /// subclass.
        /// </summary>
        public ParamId ParamId { get => (ParamId)ReadUInt(2, 1, true); protected set => WriteUInt((uint)value, 2, 1, true); }
        public uint DeviceAddress
        {
            get => ReadUInt(7, 1, true);
            set
            {
                // Because the value is a uint, only values above 23 can fail this check.
                if (value < 0 || value > 23) throw new ArgumentOutOfRangeException(nameof(DeviceAddress), value, "设备地址值应在0-23范围内");
                WriteUInt(value, 7, 1, true);
            }
        }

    }
}
