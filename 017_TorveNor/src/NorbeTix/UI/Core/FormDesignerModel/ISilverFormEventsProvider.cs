/*
 * Form component that lists the FormTriggerType events it provides.
 */
using TorveNor.ComponentData;
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormEventsProvider : IFormComponent
    {
        FormTriggerType[] ProvidedEvents { get; }
    }
}
