using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Marks where a component is offered (see ComponentVisibilityType).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ComponentVisibilityTypeAttribute : Attribute
    {
        public ComponentVisibilityTypeAttribute(ComponentVisibilityType visibility)
        {
            Visibility = visibility;
        }

        public ComponentVisibilityType Visibility { get; }

        /// <summary>
        /// True when the component is offered in every one of the given places.
        /// </summary>
        public bool IsVisibleIn(ComponentVisibilityType place)
        {
            return (Visibility & place) == place;
        }
    }
}
