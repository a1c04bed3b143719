/*
 * Holds one designer setting, the caption text of a save button. The text is null until set, and
 * each assignment raises OnPropertyChanged("Text").
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataSaveButtonPart : SilverPart
    {
        private string text;

        [WritableValue]
        [PropertyClassification(0, "Text", "Button Settings")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
