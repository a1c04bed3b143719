/*
 * Internal stages of a call: none, opening a channel, calling the API, done.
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
