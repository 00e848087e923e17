/*
 * Defines three output states, Off, On and None, with values 0 to 2.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    public enum Output
    {
        Off = 0,
        On = 1,
        None = 2
    }
}
