/*
 * An internal wrapper that runs an action on an object argument.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IActionWrapper : IWrapper
    {
        void Execute(object args);
    }
}
