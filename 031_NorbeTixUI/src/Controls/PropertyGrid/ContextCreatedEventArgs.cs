using System;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    /// <summary>
    /// Data of the ContextCreated and EmptyContextCreated events: the context provider that was built.
    /// </summary>
    public class ContextCreatedEventArgs : EventArgs
    {
        public ContextCreatedEventArgs(IContextProvider contextProvider)
        {
            ContextProvider = contextProvider;
        }

        public IContextProvider ContextProvider { get; private set; }
    }
}
