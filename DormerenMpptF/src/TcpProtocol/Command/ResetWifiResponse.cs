/*
 * Decodes the six-byte reply to a Wi-Fi password reset.
 */
using System.IO;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class ResetWifiResponse : Response
    {
        public override CommandType Type => CommandType.ResetWifiResponse;

        public override int Length => 6;

        protected override bool HasCheckSum => true;

        public ResetWifiResponse(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// The reset counts as successful only when byte 2 is 0x00 and byte 3 is 0xFF; any other
        /// pair gives false.
        /// </summary>
        public bool Success => base.ReadUInt(2, 1, true) == 0x00 && base.ReadUInt(3, 1, true) == 0xFF;
    }
}
