/*
 * A writable, validated item that pairs a required search text with a display name. It raises its
 * own PropertyChanged whenever either one is assigned, and its string form is the search text.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.ComponentModel;

namespace Welnotec.Components.Page
{
	[Writable, ValidationRules]
    public class SearchMultipleAction : INotifyPropertyChanged
    {
        private string searchTextProp;
		private string searchActionName;
        [WritableValue]
		[RequiredProperty("Search Text is required")]
		[PropertyClassification(0, "SearchText", "Information" )]
		public string SearchTextProp
		{
			// A null value is stored as given but read back as "". So ToString and other readers
			// never get null from this property.
			get
			{
				if (searchTextProp != null)
				{
					return searchTextProp;
				}
				return "";
			}
			set 
			{ 
				searchTextProp = value;
				OnPropertyChanged("SearchTextProp");
			}
		}

        [WritableValue]
		[PropertyClassification(1, "Display Name", "Information")]
        public string SearchActionName
        {
            get { return searchActionName; }
            set
            {
                searchActionName = value;
                OnPropertyChanged("SearchActionName");
            }
        }

        public override string ToString()
		{
			return SearchTextProp;
		}

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing is raised when no handler is attached. Otherwise the handler receives this
        /// instance and the given property name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
