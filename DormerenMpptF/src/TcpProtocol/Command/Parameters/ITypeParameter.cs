/*
 * Exposes the ordered option list of a parameter that accepts only listed choices.
 */
namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    public interface ITypeParameter
    {
        IParameterType[] ParameterTypes { get; }
    }
}
