/*
 * Describes one selectable option of a parameter as a display label paired with its numeric code.
 */
namespace Dormeren.MpptF.TcpProtocol.Command.Parameters
{
    public interface IParameterType
    {
        string Label { get; }
        int Value { get; }
    }
}
