using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    /// <summary>
    /// Tells which kind of validation a parameter uses.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// 无数值范围定义
        /// </summary>
        Normal,
        /// <summary>
        /// 定义只有指定的可选项
        /// </summary>
        Type,
        /// <summary>
        /// 指定数值范围
        /// </summary>
        Range
    }
    /// <summary>
    /// Validation contract that ParamFixRequest checks before encoding a value.
    /// </summary>
    public interface IParameter
    {
        ParameterType Type { get; }
        /// <summary>
        /// 参数是否为整数
        /// </summary>
        bool IsInteger { get; }
        /// <summary>
        /// 检查某值是否符合参数的定义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool CheckValue(double value);
    }
}
