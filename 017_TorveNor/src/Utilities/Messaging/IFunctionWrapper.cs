/*
 * An internal wrapper that maps an object value to an object result.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IFunctionWrapper : IWrapper
    {
        object Execute(object value);
    }
}
