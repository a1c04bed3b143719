/*
 * Declares conversion of a value into its client-side and server-side forms.
 */
namespace TorveNor.ServiceLayer
{
    internal interface ICheckAndChangeValue
    {
        object ConvertToClientValue();
        object ConvertToServerValue();
    }
}
