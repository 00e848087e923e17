using System;

namespace Dormeren.MpptF.TcpProtocol
{
    /// <summary>
    /// TCP包
    /// </summary>
    public interface IPackage
    {
        /// <summary>
        /// 命令类型
        /// </summary>
        CommandType Type { get; }
        /// <summary>
        /// 协议长度
        /// </summary>
        int Length { get; }
        /// <summary>
        /// 原始数据
        /// </summary>
        byte[] RawData { get; }
    }
}
