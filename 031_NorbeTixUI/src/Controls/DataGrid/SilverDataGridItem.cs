/*
 * Wraps an arbitrary data object for the grid and adds an IsSelected flag. When the wrapped object
 * raises PropertyChanged, the same property name is raised again with the wrapper as sender. A
 * wrapped "Name" change therefore surfaces as the wrapper's "Name" change.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Controls.DataGrid
{
	public class SilverDataGridItem : INotifyPropertyChanged
	{
		private bool isSelected = false;
		private object originalData = null;

		public SilverDataGridItem()
		{
		}

		public SilverDataGridItem(object data)
		{
			this.OriginalData = data;
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		public bool IsWrapping
		{
			get { return this.originalData != null; }
		}

		public object OriginalData
		{
			get { return originalData; }
			set
			{
				// Unsubscribing from the old object before subscribing to the new one keeps at
				// most one subscription per wrapper and releases the previous object.
				if (originalData != null && originalData is INotifyPropertyChanged)
				{
					// remove original data property changed handler
					((INotifyPropertyChanged)originalData).PropertyChanged -= OnOriginalDataPropertyChanged;
				}

				originalData = value;

				if (originalData != null && originalData is INotifyPropertyChanged)
				{
					((INotifyPropertyChanged)originalData).PropertyChanged += OnOriginalDataPropertyChanged;
				}

				// IsWrapping is derived from OriginalData, so both names are raised together.
				OnPropertyChanged("OriginalData");
				OnPropertyChanged("IsWrapping");
			}
		}

		/// <summary>
		/// Forwards only the name; the sender becomes this wrapper, not the wrapped object.
		/// </summary>
		private void OnOriginalDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
