/*
 * Validator that accepts any value. GetParameterValidator returns it when a ParamId member carries
 * no Type or Range attribute.
 */
using System;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    class NormalParameterAttribute : Attribute, IParameter
    {
        public ParameterType Type => ParameterType.Normal;
        public bool IsInteger { get; set; }

        public bool CheckValue(double value)
        {
            // Because this always passes, ParamFixRequest refuses only negative values for such
            // parameters.
            return true;
        }
    }
}
