/*
 * A SilverTextBlock with two designer flags in the "Data" category: one for alternating text above
 * and below, and one for showing numbers. Both start false, and both raise OnPropertyChanged with
 * the property's name on every set, with no check for an unchanged value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;


namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataStateLine : SilverTextBlock
    {
        private bool alternateText;
        private bool showNumbers;

        [WritableValue]
        [PropertyClassification(0, "Alternate Above and Below", "Data")]
        public bool AlternateText
        {
            get { return alternateText; }
            set
            {
                alternateText = value;
                OnPropertyChanged("AlternateText");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Show Numbers", "Data")]
        public bool ShowNumbers
        {
            get { return showNumbers; }
            set
            {
                showNumbers = value;
                OnPropertyChanged("ShowNumbers");
            }
        }
    }
}
