/*
 * A designer button component that carries an image and alt text. The constructor gives each
 * instance an id, a display name and a requested size of 120 by 30. Image and AltText are exposed
 * as client options. Each setter stores the value and then raises a property change under the
 * property's own name.
 */
using TorveNor.Design.Properties;
using Newtonsoft.Json;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using System;

namespace Welnotec.Components
{
    public class SilverStartFlowImageButton : BaseStartFlowButton<Object>
    {
        public SilverStartFlowImageButton()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // A new GUID is generated on every construction, so no two instances share a
            // ComponentId.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Start Flow Image Button";
            this.RequestedWidth = 120;
            this.RequestedHeight = 30;
        }

        private byte[] image;
        [JsonConverter(typeof(ByteArrayConverter))]
        [ClientOption]
        [WritableValue()]
        [PropertyClassification(1, "Image", new String[] { "Common Properties" })]
        public byte[] Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        [WritableValue()]
        private String altText = String.Empty;
        [ClientOption]
        [PropertyClassification(2, "Alt Text", new String[] {"Common Properties"})]
        public String AltText
        {
            get { return altText; }
            set
            {
                altText = value;
                OnPropertyChanged("AltText");
            }
        }
    }
}
