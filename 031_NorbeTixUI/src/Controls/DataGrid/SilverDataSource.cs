using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// Carries the row whose IsSelected changed; it may be null when the changed item is not a
	/// SilverDataGridItem.
	/// </summary>
	public class SilverDataGridSelectionEventArgs : EventArgs
	{
		public SilverDataGridSelectionEventArgs()
		{
		}

		public SilverDataGridSelectionEventArgs(SilverDataGridItem item)
		{
			this.SelectedItem = item;
		}

		private SilverDataGridItem selectedItem;
		public SilverDataGridItem SelectedItem
		{
			get { return selectedItem; }
			protected set { selectedItem = value; }
		}
	}

	public class SilverDataSource<T> : ObservableCollection<T>, ISilverDataSource
		where T : INotifyPropertyChanged, new()
	{
		private T blankItem;
		
		public SilverDataSource()
		{
		}

		public event EventHandler<SilverDataGridSelectionEventArgs> ItemSelected;

		private bool inlineEdit = false;
		public bool InlineEdit
		{
			get { return inlineEdit; }
			set { inlineEdit = value; }
		}

		protected override void SetItem(int index, T item)
		{
			// Replacing goes through remove and insert so the old item is unhooked and the new one
			// hooked.
			RemoveItem(index);
			InsertItem(index, item);
		}

		protected override void InsertItem(int index, T item)
		{
			// Each item is hooked on insert so selection changes reach ItemSelected.
			item.PropertyChanged += OnItemPropertyChanged;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			T item = this.Items[index];
			if (item != null)
			{
				item.PropertyChanged -= OnItemPropertyChanged;
				base.RemoveItem(index);
			}
		}

		protected override void ClearItems()
		{
			while (this.Items.Count > 0)
			{
				// Removing one by one raises a change per item before the final reset.
				this.Items[0].PropertyChanged -= OnItemPropertyChanged;
				this.RemoveAt(0);
			}
			base.ClearItems();
		}
		
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsSelected is relayed; other property changes are ignored here.
			if (e.PropertyName == "IsSelected")
			{
				if (ItemSelected != null)
					ItemSelected(this, new SilverDataGridSelectionEventArgs(sender as SilverDataGridItem));
			}
		}

		protected void OnBlankItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Blank item has sent property changed, so remove blank item property handler, 
			// insert another blank item and make this new blank item a normal item.
			this.blankItem.PropertyChanged -= OnBlankItemPropertyChanged;
			// Any change to the blank row turns it into a normal row and appends a fresh blank
			// row.
			InsertBlankItem();
		}

		private void InsertBlankItem()
		{
			// Add new blank item when datasource sends changed, and listen for 
			// property changed event for blank item. If blank item property is changed,
			// normal item is created, and another blank item is added
			this.blankItem = new T();
			this.blankItem.PropertyChanged += OnBlankItemPropertyChanged;
			// The blank row is always kept last; RemoveBlankItem relies on this and removes the
			// final item.
			this.InsertItem(this.Items.Count, this.blankItem);
		}

		private void RemoveBlankItem()
		{
			if (this.blankItem != null)
			{
				this.blankItem.PropertyChanged -= OnBlankItemPropertyChanged;
				this.RemoveAt(this.Items.Count - 1);
				this.blankItem = default(T);
			}
		}
	}
}
