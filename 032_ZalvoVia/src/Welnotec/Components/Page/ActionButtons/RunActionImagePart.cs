/*
 * Extends the shared action part with two images: one for the normal button and one edited under
 * the label "Action Not Found Image". Both setters store the value and notify on every assignment,
 * without an equality check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using System;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    public class RunActionImagePart : BaseRunActionPart
    {
        private ImageInfo image;
        [WritableValue]
        [PropertyClassification(4, "Image", "Common Properties")]
        public ImageInfo Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        private ImageInfo disImage;
        [WritableValue]
        [PropertyClassification(5, "Action Not Found Image", "Common Properties")]
        public ImageInfo DisabledImage
        {
            get { return disImage; }
            set
            {
                disImage = value;
                OnPropertyChanged("DisabledImage");
            }
        }
    }

}
