/*
 * Attaches one label-and-code option to a ParamId field; GetParameterValidator collects these into
 * a TypeParameterAttribute.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    /// <summary>
    /// Allowing multiple instances lets one field carry its whole option list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class ParameterTypeAttribute : Attribute, IParameterType
    {
        public string Label { get; private set; }
        public int Value { get; private set; }

        public ParameterTypeAttribute(string Label, int Value)
        {
            this.Label = Label;
            this.Value = Value;
        }
    }
}
