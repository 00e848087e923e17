/*
 * Finds the validator for a ParamId by reading the attributes on its enum field. Option-list
 * attributes take precedence over range attributes, which take precedence over the accept-anything
 * fallback.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    public static class Parameter
    {
        public static IParameter GetParameterValidator(this Enum.ParamId paramId)
        {
            // A value with no named member, such as (ParamId)0x30, finds nothing and yields null;
            // ParamFixRequest then checks only that the value is not negative.
            var meminfo = paramId.GetType().GetMember(paramId.ToString()).FirstOrDefault();
            if (meminfo == null)
                return null;
            var parameterAttr = meminfo.GetCustomAttribute<TypeParameterAttribute>();
            if (parameterAttr != null)
            {
                // The option list is filled on each call and sorted by Value, so CheckValue and
                // any display see the options in numeric order.
                parameterAttr.ParameterTypes = meminfo.GetCustomAttributes<ParameterTypeAttribute>().OrderBy(t => t.Value).ToArray();
            }
            return parameterAttr ?? (IParameter)meminfo.GetCustomAttribute<RangeParameterAttribute>() ?? meminfo.GetCustomAttribute<NormalParameterAttribute>() ?? new NormalParameterAttribute();
        }
    }
}
