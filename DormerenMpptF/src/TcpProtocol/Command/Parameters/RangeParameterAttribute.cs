/*
 * Range validator attached to ParamId fields. It holds inclusive bounds and, by default, also
 * requires a whole number.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    class RangeParameterAttribute : Attribute, IParameter
    {
        public readonly int MaxValue;
        public readonly int MinValue;
        public readonly bool IsInteger = true;

        /// <summary>
        /// The minimum comes first in the arguments, so [RangeParameter(1, 24)] means 1 to 24
        /// inclusive.
        /// </summary>
        public RangeParameterAttribute(int MinValue, int MaxValue, bool IsInteger = true)
        {
            this.MaxValue = MaxValue;
            this.MinValue = MinValue;
            this.IsInteger = IsInteger;
        }

        public ParameterType Type => ParameterType.Range;

        /// <summary>
        /// The explicit interface member exposes the readonly field through IParameter.IsInteger.
        /// </summary>
        bool IParameter.IsInteger => IsInteger;

        public bool CheckValue(double value)
        {
            // In integer mode the value must also be whole, so 24.9 fails a maximum of 24;
            // otherwise the comparison is exact.
            if (IsInteger)
                return value == (int)value && value >= MinValue && value <= MaxValue;
            else
                return value >= MinValue && value <= MaxValue;
        }
    }
}
