using System;

namespace NorbeTix.UI.Tree
{
    public sealed class SilverTreeAsyncModelErrorArgs : EventArgs
    {
        /// <summary>
        /// The exception that occured when fetching the data for the model
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// Carries the exception that stopped a tree model's background load.
        /// </summary>
        public SilverTreeAsyncModelErrorArgs(Exception error)
        {
            Error = error;
        }
    }
}
