/*
 * Internal wrapper contract whose Execute tests one object argument and returns a bool.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IPredicateWrapper : IWrapper
    {
        bool Execute(object arg);
    }
}
