/*
 * Describes one search entry in FolderActions' multiple-search list, holding a required search
 * text and a display name, both with change notification.
 */
using System.ComponentModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page
{
	[Writable]
	[ValidationRules]
	public class SearchMultipleAction : INotifyPropertyChanged
	{
		private string searchTextProp;
		private string searchActionName;
		
		[WritableValue]
		[PropertyClassification(0, "SearchText", "Information")]
		[RequiredProperty("Search Text is required")]
		
		
		public string SearchTextProp
		{
			get
			{
				// A null value reads as an empty string, so ToString never returns null, even
				// before a value is set.
				return searchTextProp??"";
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
			get
			{
				return searchActionName;
			}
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

		#region Interface impl

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Protected so derived classes can raise notifications. It does nothing when no handler is
		/// attached.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
