namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    /// <summary>
    /// 工作状态
    /// </summary>
    public enum WorkStatus
    {
        /// <summary>
        /// 关机
        /// </summary>
        Off = 0x00,
        /// <summary>
        /// 恒流充电
        /// </summary>
        ConstantCurrentCharging = 0x02,
        /// <summary>
        /// 恒压充电
        /// </summary>
        ConstantVoltageCharging = 0x03,
        /// <summary>
        /// MPPT充电
        /// </summary>
        MPPT = 0x04,
        /// <summary>
        /// 浮充
        /// </summary>
        FloatingCharging = 0x06
    }
}
