using System;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Marker attribute interface which tells Reflection providers that they can
    /// look at the PropertyEditorAttribute that will be returned for the current value of the property
    /// used to generate a new attribute that will be used instead of the one that is placed directly on the property.
    /// </summary>
    public class RuntimeSelectablePropertyEditorAttribute : Attribute
    {
    }
}
