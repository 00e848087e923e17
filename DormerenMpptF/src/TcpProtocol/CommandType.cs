namespace Dormeren.MpptF.TcpProtocol
{
    /// <summary>
    /// 命令类型
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// 控制MPPT和逆变器开关命令
        /// </summary>
        ControlRequest = 0xCC,
        /// <summary>
        /// 控制MPPT和逆变器开关响应
        /// </summary>
        ControlResponse = 0xDD,
        /// <summary>
        /// MPPT数据查询请求
        /// </summary>
        MPPTDataRequest = 0x55,
        /// <summary>
        /// MPPT数据查询响应
        /// </summary>
        MPPTDataResponse = 0xBB,
        /// <summary>
        /// 逆变器数据查询请求
        /// </summary>
        INVDataRequest = 0xEE,
        /// <summary>
        /// 逆变器数据查询响应
        /// </summary>
        INVDataResponse = 0xFF,
        /// <summary>
        /// 参数设置值命令
        /// </summary>
        ParamFixRequest = 0xCA,
        /// <summary>
        /// 参数查询请求
        /// </summary>
        ParamQueryRequest = 0xCB,
        /// <summary>
        /// 参数查询响应
        /// </summary>
        ParamResponse = 0xDA,
        /// <summary>
        /// Wifi连接密码重置响应
        /// </summary>
        ResetWifiResponse = 0xCD,
        /// <summary>
        /// Wifi连接密码重置命令
        /// </summary>
        ResetWifiRequest = 0xDC,
        /// <summary>
        /// 重启设备命令
        /// </summary>
        RebootRequest = 0xCE
    }
}
