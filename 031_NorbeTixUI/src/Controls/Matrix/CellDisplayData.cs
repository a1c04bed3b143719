/*
 * Wraps one intersection display entry for binding by copying its actions, folder id, summary
 * text, text and data. A collapsed flag then switches the shown text between the summary and the
 * full text and raises change notifications.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Matrix
{
    public class CellDisplayData : IntersectionDisplayData, INotifyPropertyChanged
    {
        
        private bool isCollapsed;

        /// <summary>
        /// The source must not be null, because its members are read without a check.
        /// </summary>
        public CellDisplayData(IntersectionDisplayData displayData)
        {
            this.Actions = displayData.Actions;
            this.FolderId = displayData.FolderId;
            this.SummaryText = displayData.SummaryText;
            this.Text = displayData.Text;
            this.Data = displayData.Data;
        }
        
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                // Nothing compares the old and new values, so both notifications fire even when
                // the value is unchanged.
                isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
                // DisplayText has no setter and is computed from isCollapsed, so bindings to it
                // only refresh through this extra notification.
                OnPropertyChanged("DisplayText");
            }
        }
        public String DisplayText
        {
            get
            {
                return isCollapsed ? this.SummaryText : this.Text;
            }
        }
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            // The event is null while nothing has subscribed.
            if (PropertyChanged != null) 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
