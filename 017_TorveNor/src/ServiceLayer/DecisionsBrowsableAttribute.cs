using System;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Tells whether a class is offered for browsing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DecisionsBrowsableAttribute : Attribute
    {
        public DecisionsBrowsableAttribute(bool browsable)
        {
            Browsable = browsable;
        }

        public bool Browsable { get; private set; }
    }
}
