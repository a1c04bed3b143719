/*
 * Event arguments carrying one target form component, set once at construction.
 */
using System;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public class SilverFormContainerEventArgs : EventArgs
    {
        public ISilverFormComponent Target { get; private set; }
        public SilverFormContainerEventArgs(ISilverFormComponent target)
        {
            this.Target = target;
        }
    }
}
