/*
 * Event data holding the EditCompleteType result of a context provider edit; the result is set
 * once, in the constructor.
 */
using System;

namespace TorveNor.Design.Properties
{
    public sealed class ContextProviderEditCompleteEventArgs : EventArgs
    {
        public EditCompleteType Result { get; private set; }

        public ContextProviderEditCompleteEventArgs(EditCompleteType result)
        {
            Result = result;
        }
    }
}
