/*
 * Decodes the nine-byte reply that carries one parameter, with the same field positions as
 * ParamQueryRequest.
 */
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class ParamResponse : Response
    {
        public override CommandType Type => CommandType.ParamResponse;

        public override int Length => 9;

        protected override bool HasCheckSum => true;

        public ParamResponse(System.IO.Stream stream) : base(stream)
        {
        }

        public ParamId ParamId => (ParamId)ReadUInt(2, 1, true);

        /// <summary>
        /// The raw value is in thousandths, the reverse of the scaling in ParamFixRequest: 13800
        /// reads as 13.8.
        /// </summary>
        public double Value => ReadUInt(3, 4, true) / 1000.0;

        public uint DeviceAddress => ReadUInt(7, 1, true);
    }
}
