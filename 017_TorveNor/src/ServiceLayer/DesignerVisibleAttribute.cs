using System;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Tells whether a class is shown in the designers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DesignerVisibleAttribute : Attribute
    {
        public DesignerVisibleAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}
