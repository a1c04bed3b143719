/*
 * An internal wrapper that tests an object argument and returns a bool.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IPredicateWrapper : IWrapper
    {
        bool Execute(object arg);
    }
}
