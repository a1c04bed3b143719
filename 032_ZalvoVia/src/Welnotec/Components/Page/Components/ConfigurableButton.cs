/*
 * Abstract base for configurable buttons. It stores a button text, an image and a ButtonType
 * choice, and each setter raises OnPropertyChanged with the property's name. Text and Image carry
 * the same PropertyHiddenByValue on SelectedButtonType and ButtonType.Button but with opposite
 * flags, so the two are tied to the selected type in opposite ways. Element usages are reported
 * only through the image.
 */
using  TorveNor.Design.ConfigurationStorage.Attributes;
using  TorveNor.Design.Properties;
using  TorveNor.Design.Properties.Attributes;

using  TorveNor.Design;
using  TorveNor.ServiceLayer.Services.Image;


namespace Welnotec.Components.Page.Components
{
    public abstract class ConfigurableButton: ContentBase<object>, IElementLinkProvider
    {
        private string text;
        private ImageInfo image;
        public ButtonType selectedButtonType;


        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(2, "Button Text", "Common Properties")]
        [PropertyHiddenByValue("SelectedButtonType", ButtonType.Button, true)]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("SelectedButtonType", ButtonType.Button, false)]        
        [PropertyClassification(2, "Image", "Common Properties")]
        public ImageInfo Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when no image is set, so callers must allow for null.
        /// Otherwise it passes the image's own usages through unchanged. It is virtual, so
        /// subclasses can add to it.
        /// </summary>
        public virtual ElementUsageData[] GetElementUsages()
        {
            if (Image == null)
                return null;
            return Image.GetElementUsages();
        }

        [WritableValue]
        [PropertyClassification(1, "Select Button Type", "Component Settings")]
        public ButtonType SelectedButtonType
        {
            get { return selectedButtonType; }
            set
            {
                selectedButtonType = value;
                OnPropertyChanged("SelectedButtonType");
            }
        }

        protected ConfigurableButton()
        {
        }
    }
}
