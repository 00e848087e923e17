/*
 * Six-byte request with no fields of its own; only its command type marks it as a reboot.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class RebootRequest : Request
    {
        public override CommandType Type => CommandType.RebootRequest;

        public override int Length => 6;

        protected override bool HasCheckSum => true;

        public RebootRequest() : base()
        {
        }
    }
}
