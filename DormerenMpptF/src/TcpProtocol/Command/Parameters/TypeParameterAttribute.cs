using System;
using System.Linq;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    /// <summary>
    /// Marks a parameter whose value must equal one of its ParameterType options.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    class TypeParameterAttribute : Attribute, IParameter, ITypeParameter
    {
        public IParameterType[] ParameterTypes { get; internal set; }
        public TypeParameterAttribute()
        {
        }

        public ParameterType Type => ParameterType.Type;
        bool IParameter.IsInteger => true;

        public bool CheckValue(double value)
        {
            // The value must equal an option exactly, so 1.9 matches no option. With no
            // options, every value is rejected.
            return ParameterTypes?.Any(t => t.Value == value) ?? false;
        }
    }
}
