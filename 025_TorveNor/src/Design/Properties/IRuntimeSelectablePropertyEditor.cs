using System;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Marks a property generator as being able to be manually selected at runtime.
    /// </summary>
    public interface IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Returns the value types this editor can be chosen for.
        /// </summary>
        Type[] GetForTypes();
    }
}
