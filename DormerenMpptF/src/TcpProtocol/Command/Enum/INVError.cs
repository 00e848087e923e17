using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    /// <summary>
    /// Twenty-four single-bit faults matching the three-byte field in the inverter reply; None
    /// means every bit is clear.
    /// </summary>
    public enum INVError
    {
        None = 0x000000,
        /// <summary>
        /// 市电电压异常
        /// </summary>
        GridVoltageException = 0x000001,
        /// <summary>
        /// 市电频率异常
        /// </summary>
        GridFrequencyException = 0x000002,
        /// <summary>
        /// 市电输入过载
        /// </summary>
        GridInputOverLoad = 0x000004,
        /// <summary>
        /// 并机状态下，市电/逆变切换超时
        /// </summary>
        Grid_InverterSwitchOverRange = 0x000008,
        /// <summary>
        /// INV输出负载超载
        /// </summary>
        InverterOutputOverload = 0x000010,
        /// <summary>
        /// 市电工作模式输出负载超载
        /// </summary>
        GridOutputOverload = 0x000020,
        /// <summary>
        /// 过温度
        /// </summary>
        InverterOverTemperature = 0x000040,
        /// <summary>
        /// Bits 7 and 14 to 23 have no named meaning; they are kept so unknown bits still map to a
        /// member.
        /// </summary>
        Error7 = 0x000080,
        /// <summary>
        /// 与同步信号线丢失，需检查同步线连接
        /// </summary>
        SynchronousSignalLost = 0x000100,
        /// <summary>
        /// 并机状态下，本机与主机丢失
        /// </summary>
        HostLost = 0x000200,
        /// <summary>
        /// 并机通信线异常
        /// </summary>
        CommunicationError = 0x000400,
        /// <summary>
        /// 动能均流失败
        /// </summary>
        CurrentSharingFailed = 0x000800,
        /// <summary>
        /// 并机输出电流不平衡
        /// </summary>
        ACOutputCurrentImbalance = 0x001000,
        RomVersionNotMatch = 0x002000,
        Error14 = 0x004000,
        Error15 = 0x008000,
        Error16 = 0x010000,
        Error17 = 0x020000,
        Error18 = 0x040000,
        Error19 = 0x080000,
        Error20 = 0x100000,
        Error21 = 0x200000,
        Error22 = 0x400000,
        Error23 = 0x800000
    }
}
