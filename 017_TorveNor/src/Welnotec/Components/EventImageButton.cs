/*
 * Defines a form-designer component showing an image that raises a Click event when clicked. Each
 * setter stores the value and then calls OnPropertyChanged with the property's name, so every
 * change is reported. ImageInfo and AltText are also marked ClientOption, while CssClass is not.
 * ProvidedEvents lists Click as the one trigger a form can bind to this component.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;

namespace Welnotec.Components
{
    /// <summary>
    /// Clickable image that raises the Click form event, like the event hyperlink, instead of
    /// taking an outcome path.
    /// </summary>
    [Writable]
    public class EventImageButton : ContentBase<object>, ISilverFormPostbackComponent, ISilverFormEventsProvider, IFormComponent
    {
        private ImageInfo imageInfo;
        /// <summary>
        /// Starts as an empty string rather than null, so the alt text reads as empty until it is
        /// set.
        /// </summary>
        private string altText = string.Empty;
        private string cssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Image", "Common Properties")]
        public ImageInfo ImageInfo
        {
            get { return this.imageInfo; }
            set
            {
                this.imageInfo = value;
                // Called after the field is assigned, so listeners already read the new value.
                this.OnPropertyChanged("ImageInfo");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Alt Text", "Common Properties")]
        public string AltText
        {
            get { return this.altText; }
            set
            {
                this.altText = value;
                this.OnPropertyChanged("AltText");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                // Builds a new array on each read, so a caller that changes it does not change
                // what others see.
                return new TorveNor.ComponentData.FormTriggerType[] { TorveNor.ComponentData.FormTriggerType.Click };
            }
        }

        /// <summary>
        /// The image holds no bound value, so DataName is optional.
        /// </summary>
        [PropertyHidden]
        public override bool IsDataNameRequired
        {
            get
            {
                return false;
            }
        }
    }
}
