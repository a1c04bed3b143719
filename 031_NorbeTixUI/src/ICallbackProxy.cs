/*
 * Callback with a message type, an id and a bus name, run with an argument object.
 */
using System;

namespace NorbeTix.UI
{
    public interface ICallbackProxy
    {
        Type MessageType { get; }

        void Execute(object args);

        string Id { get; set; }
        string Bus { get; set; }
    }
}
