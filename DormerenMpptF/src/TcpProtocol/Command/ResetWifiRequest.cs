/*
 * Builds the Wi-Fi password reset request: a six-byte frame followed by the new password as ASCII
 * bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    public class ResetWifiRequest : Request
    {
        public override CommandType Type => CommandType.ResetWifiRequest;

        public override int Length => 6;

        protected override bool HasCheckSum => true;

        public ResetWifiRequest(string password) : base()
        {
            this.Password = password;
        }

        public string Password { get; private set; }

        public override byte[] RawData
        {
            get
            {
                // A null, empty or whitespace-only password sends only the bare six-byte frame.
                if (!string.IsNullOrWhiteSpace(this.Password))
                    return base.RawData.Concat(Encoding.ASCII.GetBytes(this.Password)).ToArray();

                return base.RawData;
            }

            set
            {
                // The first Length bytes go to the base frame and any bytes past them are read
                // back as the password; 6 + 8 bytes yield an eight-character password.
                base.RawData = value.Take(this.Length).ToArray();
                if (value.Length > this.Length)
                    this.Password = Encoding.ASCII.GetString(value.Skip(this.Length).ToArray());
                else
                    this.Password = null;
            }
        }
    }
}
