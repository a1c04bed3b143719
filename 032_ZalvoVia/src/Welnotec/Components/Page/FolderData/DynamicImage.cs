/*
 * Holds design-time settings for a part that pairs text values with images: a data name, an array
 * of ImageValuePair entries and a CSS class. Each setter stores the value and raises a change
 * notification on every assignment, with no equality check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.Metadata;
using TorveNor.Design.Form.Controls;

namespace Welnotec.Components.Page.FolderData
{
    public class DynamicImage : SilverPart
    {
        private string dataName = string.Empty;
        [WritableValue]
        [PropertyClassification(0, "Data Name", new string[] { "Data Settings" })]
        public string DataName { get { return dataName; } set { dataName = value; OnPropertyChanged("DataName"); } }

        /// <summary>
        /// Stays null until assigned. The setter stores the caller's array reference as given.
        /// </summary>
        private ImageValuePair[] imageValuePairs;

        [WritableValue]
        public ImageValuePair[] ImageValuePairs { get { return imageValuePairs; } set { imageValuePairs = value; OnPropertyChanged("ImageValuePairs"); } }

        #region Control Style

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged(nameof(CssClass));
            }
        }

        #endregion
    }

    /// <summary>
    /// One entry of the pair list: a string to match and the raw image bytes chosen through the
    /// image file picker editor.
    /// </summary>
    [WritableAttribute]
    public class ImageValuePair
    {
        [WritableValue]
        public string ValueToMatch { get; set; }

        [WritableValue]
        [PropertyClassification(1, "Pick Image", new string[] { "Image" })]
        [FileContentPickerEditor(FileType.Image)]
        public byte[] ImageData { get; set; }
    }
}
