/*
 * Base contract for the internal wrappers: a string Id plus a settable MessageThreadOption.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IWrapper
    {
        string Id { get; }
        MessageThreadOption ThreadOption { get; set; }
    }
}
