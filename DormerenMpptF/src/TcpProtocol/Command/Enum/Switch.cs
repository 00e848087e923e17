namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    /// <summary>
    /// MPPT的开关
    /// </summary>
    public enum Switch
    {
        /// <summary>
        /// 关
        /// </summary>
        Off = 0x01,
        /// <summary>
        /// 开
        /// </summary>
        On = 0x00
    }
}
