/*
 * The base for the internal wrappers: a read-only id and a settable thread option.
 */
namespace TorveNor.Utilities.Messaging
{
    internal interface IWrapper
    {
        string Id { get; }
        MessageThreadOption ThreadOption { get; set; }
    }
}
