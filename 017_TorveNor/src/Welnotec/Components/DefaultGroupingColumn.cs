/*
 * Holds one grouping choice for a grid. Fields lists the candidate names and DefaultGroupingField
 * holds the one picked from them, and each assignment is announced through PropertyChanged.
 */
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
	public class DefaultGroupingColumn : INotifyPropertyChanged
	{
		private string defaultGroupingField = null;
		[WritableValue]
		[PropertyHidden]
		public string[] Fields { get; set; }

		[ClientOption]
		[WritableValue]
		[SelectStringEditor("Fields", SelectStringEditorType.DropdownList, true)]
		[RequiredProperty("Select field from list")]
		[PropertyClassification(0, "Field", new[] { "Default Grouping" })]
		public string DefaultGroupingField
		{
			get => defaultGroupingField;
			// Raises PropertyChanged on every assignment, even when the new value equals the old
			// one.
			set
			{
				defaultGroupingField = value;
				this.OnPropertyChanged(nameof(DefaultGroupingField));
			}
		}

		/// <summary>
		/// Returns the selected field, so this is null until one is set.
		/// </summary>
		public override string ToString()
		{
			return DefaultGroupingField;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
