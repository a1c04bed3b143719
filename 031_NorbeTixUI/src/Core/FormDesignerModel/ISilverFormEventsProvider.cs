/*
 * Form components that notify property changes and list the events they provide.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormEventsProvider : ISilverFormComponent, INotifyPropertyChanged
    {
        SilverFormEvent[] ProvidedEvents { get; }
    }
}
