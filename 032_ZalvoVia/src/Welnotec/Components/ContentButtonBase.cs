/*
 * Abstract base for button components that adds a ButtonActionType setting in the Behavior group,
 * which raises a change notification when set, and an overridable OutcomePathName with plain
 * storage.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Validation.Interfaces;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
    public abstract class ContentButtonBase<T> : ContentBase<T>, IContentButton
    {
        private ButtonActionType buttonActionType;
        [PropertyClassification(0, "ButtonActionType", new[] { "Behavior" })]
        public ButtonActionType ButtonActionType {
            get { return buttonActionType; }
            set {
                buttonActionType = value; 
                OnPropertyChanged(nameof(ButtonActionType));
            }
        }

        public virtual string OutcomePathName
        {
            get; set;
        }
    }
}
