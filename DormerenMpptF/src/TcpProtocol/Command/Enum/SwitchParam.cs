namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    /// <summary>
    /// 开关参数，某些设备不支持修改
    /// </summary>
    public enum SwitchParam
    {
        /// <summary>
        /// 关闭
        /// </summary>
        None = 0x00,
        /// <summary>
        /// 关
        /// </summary>
        Off = 0x01,
        /// <summary>
        /// 开
        /// </summary>
        On = 0x02
    }
}
