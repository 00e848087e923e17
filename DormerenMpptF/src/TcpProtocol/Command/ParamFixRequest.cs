using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;
using System;

namespace Dormeren.MpptF.TcpProtocol.Command
{
    /// <summary>
    /// Same layout as the query, but it also carries the new value, stored in thousandths in bytes
    /// 3 to 6.
    /// </summary>
    public class ParamFixRequest : ParamQueryRequest
    {
        public override CommandType Type => CommandType.ParamFixRequest;

        public ParamFixRequest(ParamId paramId, double value) : base(paramId)
        {
            this.Value = value;

        }
        /// <exception cref="ArgumentOutOfRangeException">当输入数值超出参数的范围时</exception>
        public double Value
        {
            get => ReadUInt(3, 4, true) / 1000.0;
            protected set
            {
                // Validation comes from the attributes on the ParamId, so ParamId must be set (by
                // the base constructor) before Value.
                var f = this.ParamId.GetParameterValidator();
                if (value < 0 || f != null && !f.CheckValue(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, $"输入数值超过了数值的定义范围，请参照提示重新输入");
                // The value is scaled to thousandths and rounded: 13.8 becomes 13800. A negative
                // input does not fit a uint, so it is refused above.
                WriteUInt((uint)Math.Round(value * 1000), 3, 4, true);
            }
        }
    }
}
