/*
 * Tree model initialized on demand that signals completion or error through events.
 */
using System;

namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeAsyncModel : ISilverTreeModel
    {
        void Initialize();
        event EventHandler Initialized;
        event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        bool IsInitialized { get; }
    }
}
