using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    /// <summary>
    /// 错误
    /// </summary>
    public enum Error
    {
        /// <summary>
        /// A bit flag per fault, so several faults can combine into one value.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// 电池低压
        /// </summary>
        BatteryUndervoltage = 0x01,
        /// <summary>
        /// 电池高压
        /// </summary>
        BatteryOvervoltage = 0x02,
        /// <summary>
        /// 系统过温
        /// </summary>
        SystemOverTemperature = 0x04,
        /// <summary>
        /// PV高压
        /// </summary>
        PVOvervoltage = 0x08,
        /// <summary>
        /// 输出过流
        /// </summary>
        OutputOvercurrent = 0x10,
        /// <summary>
        /// 输出短路
        /// </summary>
        OutputShort = 0x20,
        /// <summary>
        /// 电池过流
        /// </summary>
        BatteryOvercurrent = 0x40
    }
}
