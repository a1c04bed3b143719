/*
 * Wraps a calendar item for data binding, adding a selection flag and relaying change
 * notifications. StartDate and EndDate read and write straight through to the wrapped item. When
 * the item itself implements INotifyPropertyChanged, its changes are re-raised through the
 * wrapper's own PropertyChanged event. Those relayed events, and the second event from each date
 * setter, pass the wrapped item as sender instead of the wrapper, so listeners can tell the two
 * kinds apart by sender.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.Report.Calendar;

namespace NorbeTix.UI.Controls.CalendarViews
{
    public class CalendarItemModel : INotifyPropertyChanged
    {
        private TorveNor.Design.Report.Calendar.CalendarItem data;
        private bool isSelected;

        /// <summary>
        /// Kept private so that outside code must go through the constructor that rejects a null
        /// item.
        /// </summary>
        private CalendarItemModel()
        {
        }

        public CalendarItemModel(TorveNor.Design.Report.Calendar.CalendarItem calendarItem)
        {
            if (calendarItem == null)
                throw new ArgumentNullException("calendarItem");

            this.Data = calendarItem;
        }

        /// <summary>
        /// Lets a wrapper be passed where a CalendarItem is expected; a null wrapper throws
        /// NullReferenceException because model.data is read directly.
        /// </summary>
        public static implicit operator TorveNor.Design.Report.Calendar.CalendarItem(CalendarItemModel model)
        {
            return model.data;
        }

        public TorveNor.Design.Report.Calendar.CalendarItem Data
		{
			get { return this.data; }
			protected set
			{
                // The previous item is unhooked first, so a replaced item no longer relays its
                // changes through this wrapper.
                if (this.data is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)this.data).PropertyChanged -= OnDataModelPropertyChanged;
                }

				this.data = value;

                if (this.data is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)this.data).PropertyChanged += OnDataModelPropertyChanged;
                }

                this.OnPropertyChanged("Data");
			}
		}

        public bool IsSelected
        {
            get { return this.isSelected; }
            set 
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public DateTime StartDate
        {
            get 
            { 
                return this.data.StartDate; 
            }
            set
            {
                this.data.StartDate = value;
                this.OnPropertyChanged("StartDate");
                this.OnDataPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get 
            { 
                return this.data.EndDate;
            }
            set
            {
                this.data.EndDate = value;
                this.OnPropertyChanged("EndDate");
                this.OnDataPropertyChanged("EndDate");
            }
        }

        private void OnDataModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnDataPropertyChanged(e.PropertyName);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnDataPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this.Data, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
