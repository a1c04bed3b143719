/*
 * Holds one flag, DoNotUseStateColor, for the horizontal folder timeline part.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page.Activity
{
    public class HorizontalFolderTimelineSilverPart : SilverPart
    {
        private bool _doNotUseStateColor;

        /// <summary>
        /// Unlike the other parts' settings, it carries no WritableValue or PropertyClassification
        /// attribute; setting it always notifies.
        /// </summary>
        public bool DoNotUseStateColor {
            get { return _doNotUseStateColor; } 
            set {
                _doNotUseStateColor = value;
                OnPropertyChanged("DoNotUseStateColor");    
            } 
        }
    }
}
