/*
 * Defines a page part that holds a data name, a CSS class and an array of value/image pairs. Each
 * setter stores the new value and then raises a change notification carrying that property's name.
 * The attributes group the settings into designer categories and pick the editor each one uses.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page.FolderData
{
    public class DynamicImage : SilverPart
    {
        [WritableValue]
        [PropertyClassification(0, "Data Name", new string[] { "Data Settings" })]
        public string DataName
        {
            get => dataName;
            set
            {
                dataName = value;
                // The notification follows the assignment, so handlers reading DataName already
                // see the new value.
                OnPropertyChanged(nameof(DataName));
            }
        }
        [WritableValue]
        public ImageValuePair [] ImageValuePairs
        {
            get => imageValuePairs;
            set
            {
                imageValuePairs = value;
                OnPropertyChanged(nameof(ImageValuePairs));
            }
        }
        /// <summary>
        /// This field has no initializer, so it stays null until the array is assigned.
        /// </summary>
        ImageValuePair [] imageValuePairs;

        private string cssClass;

        /// <summary>
        /// This field starts as an empty string, while cssClass stays null until it is set.
        /// </summary>
        private string dataName = "";

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }

        public DynamicImage()
        {
            Title = "Image";
        }
    }

    /// <summary>
    /// Each pair couples a text value with image bytes chosen through an image file picker.
    /// </summary>
    [Writable]
    public class ImageValuePair
    {
        [WritableValue]
        public string ValueToMatch { get; set; }
        [WritableValue]
        [PropertyClassification(1, "Pick Image", new string[] { "Image" })]
        [FileContentPickerEditor(TorveNor.Design.Properties.Attributes.FileType.ImageType)]
        public byte[] ImageData { get; set; }
    }
}
