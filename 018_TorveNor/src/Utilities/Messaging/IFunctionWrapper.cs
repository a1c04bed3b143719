/*
 * Internal wrapper contract whose Execute takes one object and returns another object.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IFunctionWrapper : IWrapper
    {
        object Execute(object value);
    }
}
