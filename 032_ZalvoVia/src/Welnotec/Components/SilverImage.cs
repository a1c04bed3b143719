/*
 * Holds the settings for an image form component. Its picture comes from an assigned ImageInfo, or
 * else from raw bytes stored under "Image", which Read wraps as a static ImageInfo in a separate
 * fallback field. The ImageInfo getter prefers the assigned value and falls back to the one built
 * on load. GetElementUsages forwards to whichever ImageInfo results, or returns null when there is
 * none.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Security;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;

namespace Welnotec.Components
{
    public sealed class SilverImage : ContentBase<object>, IElementLinkProvider
    {
        /// <summary>
        /// TabOrder is overridden only to hide it from the property grid; it is a plain
        /// auto-property.
        /// </summary>
        [PropertyHidden]
        public override int TabOrder { get; set; }
        bool staticImage = false;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Static Image", "Common Properties")]
        public bool StaticImage
        {
            get
            {
                return staticImage;
            }
            set
            {
                staticImage = value;
                OnPropertyChanged("StaticImage");
            }
        }

        /// <summary>
        /// The backing field for the DataName override. Its setter notifies on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        string dataName;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Data Name", "Common Properties")]
        [PropertyHiddenByValue("StaticImage", true, true)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        ImageInfo imageInfo;

        [WritableValue]
        [PropertyClassification(21, "Image", "Common Properties")]
        [PropertyHiddenByValue("StaticImage", true, false)]
        public ImageInfo ImageInfo
        {
            // An assigned ImageInfo wins. Setting it back to null makes the getter return the
            // image built from stored bytes in Read, if there was one.
            get { return imageInfo ?? tempImageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        /// <summary>
        /// This field is set only by Read, and only when the stored "Image" bytes are non-empty.
        /// </summary>
        private ImageInfo tempImageInfo = null;

        bool sizeToImage = false;
        [ClientOption]
        [PropertyClassification(1, "Size To Image", "View")]
        [WritableValue]
        public bool SizeToImage
        {
            get
            {
                return sizeToImage;
            }
            set
            {
                // Reassigning the current value returns early and raises no notification.
                if (sizeToImage == value) return;
                sizeToImage = value;
                OnPropertyChanged("SizeToImage");
            }
        }

        bool showNoIconWhenImageMissing = false;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Show No Icon When Image Missing", "Common Properties")]
        public bool ShowNoIconWhenImageMissing
        {
            get
            {
                return showNoIconWhenImageMissing;
            }
            set
            {
                if (showNoIconWhenImageMissing == value) return;
                showNoIconWhenImageMissing = value;
                OnPropertyChanged("ShowNoIconWhenImageMissing");
            }
        }

        [PropertyHidden]
        private bool InvalidImage { get; set; }

        string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }



        public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);

            // The base load runs first. Then a stored "Image" byte array becomes a static
            // ImageInfo holding those bytes as RawData.
            if (stream.ContainsValue("Image"))
            {
                byte[] data = stream.GetValue<byte[]>("Image");
                // A null or zero-length array leaves tempImageInfo as it was, so no empty image is
                // created.
                if (data != null && data.Length > 0)
                {
                    tempImageInfo = new ImageInfo()
                    {
                        ImageType = ImageInfoType.Static,
                        RawData = data
                    };
                }
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null, not an empty array, when neither an assigned nor a loaded image
            // exists.
            if (ImageInfo == null)
                return null;

            return ImageInfo.GetElementUsages();
        }
    }
}
