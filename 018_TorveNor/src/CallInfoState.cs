/*
 * Stages a call moves through, from none through to done.
 */
namespace TorveNor
{
    internal enum CallInfoState
    {
        None,
        OpeningChannel,
        CallingApi,
        Done
    }
}
