/*
 * Event data carrying how an edit finished, set once at construction.
 */
using System;

namespace TorveNor.Design.Properties
{
    public sealed class ContextProviderEditCompleteEventArgs : EventArgs
    {
        public EditCompleteType Result { get; private set; }
        public ContextProviderEditCompleteEventArgs(EditCompleteType result)
        {
            this.Result = result;
        }
    }
}
