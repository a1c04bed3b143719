using System;

namespace TorveNor.Design.Properties
{
    // This interface is how the typing system knows how to hook up the rendering engines
    public interface IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// The editor is offered for each Type in the returned array.
        /// </summary>
        Type[] GetForTypes();
    }
}
