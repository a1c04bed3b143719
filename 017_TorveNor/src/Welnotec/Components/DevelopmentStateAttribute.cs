using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Marks how far the development of a component has come.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DevelopmentStateAttribute : Attribute
    {
        public DevelopmentStateAttribute(DevelopmentState state)
        {
            State = state;
        }

        public DevelopmentState State { get; }
    }
}
