/*
 * Adds an OrderBy choice to the activity panel settings inherited from AbstractActivityPanel.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components.Page.Activity
{
	public class FolderTimelineSilverPart : AbstractActivityPanel
	{
        private FolderTimelineSortOrder orderBy;

        /// <summary>
        /// Shares order 10 in Data Display with the inherited HideStates, and it notifies on every
        /// set.
        /// </summary>
        [WritableValue, PropertyClassification(10, "Order By", new string[] { "Data Display" })]
        public FolderTimelineSortOrder OrderBy
        {
            get { return this.orderBy; }
            set
            {
                this.orderBy = value;
                OnPropertyChanged("OrderBy");
            }
        }
	}
}
