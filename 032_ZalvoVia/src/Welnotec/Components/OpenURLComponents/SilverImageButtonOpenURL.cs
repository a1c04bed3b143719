/*
 * An image button that opens a URL. It derives directly from BaseOpenURL, so it has no Text or
 * text data-name settings, and it adds an image and a css class. Neither added property is marked
 * ClientOption, and both setters notify on every assignment.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
namespace Welnotec.Components.OpenURLComponents
{
    public class SilverImageButtonOpenURL : BaseOpenURL<object>
    {

        ImageInfo imageInfo;
        private string cssClass;

        [PropertyClassification(1, "Image", new string [] {"Common Properties"})]
        [WritableValue()]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
