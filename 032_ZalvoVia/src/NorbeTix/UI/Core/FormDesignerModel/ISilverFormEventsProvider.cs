/*
 * A form component that also lists the form events it provides.
 */
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormEventsProvider : IFormComponent
    {
        SilverFormEvent[] ProvidedEvents { get; }
    }
}
