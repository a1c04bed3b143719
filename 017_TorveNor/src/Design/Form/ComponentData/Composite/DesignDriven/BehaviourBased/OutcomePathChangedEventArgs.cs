/*
 * Event data that carries an outcome's old and new names, in that order as constructor arguments.
 * Both remain settable after construction.
 */
using System;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
    public class OutcomePathChangedEventArgs : EventArgs
    {
        public OutcomePathChangedEventArgs(string oldOutcomeName, string newOutcomeName)
        {
            OldOutcomeName = oldOutcomeName;
            NewOutcomeName = newOutcomeName;
        }

        public string OldOutcomeName { get; set; }
        public string NewOutcomeName { get; set; }
    }
}
