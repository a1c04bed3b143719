/*
 * Base for the folder data parts. It stores a data name, a can-be-deleted flag and a read-only
 * flag, classified under "Data Settings" at orders 0 to 2, and raises OnPropertyChanged with the
 * property's name on every set. The date-time, rich text and text box parts derive from it and add
 * their own settings after these.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataSilverPart : SilverPart
    {
        private string dataName;
        private bool canBeDeleted;
        private bool isReadOnly;

        [WritableValue]
        [PropertyClassification(0, "Data Name", "Data Settings")]
        public string DataName
        {
			get { return dataName; }
			set
			{ 
				dataName = value;
                OnPropertyChanged("DataName");
			}
        }

        [WritableValue]
        [PropertyClassification(1, "Can Be Deleted", "Data Settings")]
        public bool CanBeDeleted
        {
            get { return canBeDeleted; }
            set
            {
                canBeDeleted = value;
                OnPropertyChanged("CanBeDeleted");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Read Only", "Data Settings")]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }

    }
}
