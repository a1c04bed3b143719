/*
 * Converts a context provider value to its client or server form; the interface is visible only
 * inside its assembly.
 */
namespace TorveNor.ServiceLayer
{
    internal interface IContextProviderCheckAndChangeValue
    {
        object ConvertToClientValue();
        object ConvertToServerValue();
    }
}
