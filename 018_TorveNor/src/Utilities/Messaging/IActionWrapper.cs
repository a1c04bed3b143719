/*
 * Internal wrapper contract whose Execute takes one object argument and returns nothing.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IActionWrapper : IWrapper
    {
        void Execute(object args);
    }
}
