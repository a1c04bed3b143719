/*
 * Extends a matrix intersection with the state needed to draw it as one cell: the owning column
 * and row headers, sizes, a caption formatted from the computed value, and a list of bindable
 * display entries. The copying constructor takes values from a source intersection, wraps each
 * display entry in a CellDisplayData and formats the caption. BuildVisual picks a rich view when
 * there are entries and a plain text view otherwise, then sizes and places it on a Canvas from the
 * header bounds. Setting IsCollapsed pushes the flag down to every entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using TorveNor.Design.Report.Matrix;
using System.ComponentModel;
using System.Linq;

namespace NorbeTix.UI.Controls.Matrix
{
    public class CellInfo : IntersectionData, INotifyPropertyChanged
    {
        private List<CellDisplayData> displayData;
        private String caption;
        private bool isCollapsed;

        public System.Action CellToggleAction;
        public CellInfo()
        {
            // Item sizes start at NaN rather than 0 and stay that way until a caller sets them.
            ItemWidth = ItemHeight = double.NaN;
            displayData = new List<CellDisplayData>();
        }

        public CellInfo(IntersectionData intersection, string valueFormat) : this()
        {
            Row = intersection.Row;
            Column = intersection.Column;
            ComputedValue = intersection.ComputedValue;
            DataRowCount = intersection.DataRowCount;
            DisplayData = intersection.DisplayData;
            // A null DisplayData yields an empty list, so no wrapped entries are added.
            displayData.AddRange((DisplayData ?? new IntersectionDisplayData[0]).Select(idd => new CellDisplayData(idd)));
            ValueFormat = valueFormat;

            // This must run after ValueFormat is assigned, because the caption is formatted with
            // it.
            UpdateCaption();
        }

        public HeaderInfo OwningColumn { get; set; }

        public HeaderInfo OwningRow { get; set; }

        public decimal? Value
        {
            get { return ComputedValue; }
        }

        public string ValueFormat { get; set; }
        
        public Brush BorderBrush { get; set; }

        public DataDimensionType DimensionType { get; set; }

        public int ColumnIndex
        {
            // Without an owning header the index is -1; RowIndex below follows the same rule.
            get { return OwningColumn != null ? OwningColumn.Index : -1; }
        }

        public int RowIndex
        {
            get { return OwningRow != null ? OwningRow.Index : -1; }
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public MatrixCellSizeMode ItemSizeMode { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
        public int ItemsPerRow { get; set; }

        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                isCollapsed = value;
                // Every wrapped entry gets the flag before this cell raises its own notification,
                // so each entry's DisplayText switches too.
                foreach (CellDisplayData data in displayData)
                    data.IsCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
            }
        }

        /// <summary>
        /// The live list is returned, not a copy, so changes made through it reach the rich view's
        /// flex panel items.
        /// </summary>
        public List<CellDisplayData> CellDisplayData { get { return displayData;} }

        public FrameworkElement BuildVisual()
        {
            FrameworkElement colArea;
            // Cells that have display entries get the rich view, and cells without them get the
            // plain text view.
            if (displayData.Count > 0)
                colArea = new CellInfoRichView(this);
            else
                colArea = new CellInfoView(this);

            // If either header is missing, the view is collapsed and receives no size or position.
            if (OwningColumn == null || OwningRow == null)
            {
                colArea.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Width comes from the column bound and height from the row bound. For example, a
                // column at X=120 with width 80 and a row at Y=40 with height 20 give an 80x20
                // view at (120, 40).
                Rect colBounds = OwningColumn.Bound;
                Rect rowBounds = OwningRow.Bound;
                colArea.Width = colBounds.Width;
                colArea.Height = rowBounds.Height;

                Canvas.SetLeft(colArea, colBounds.X);
                Canvas.SetTop(colArea, rowBounds.Y);
            }

            return colArea;
        }

        private void UpdateCaption()
        {
            // A null value leaves the caption as it was, which is null for a new cell.
            if (Value != null)
            {
                // An empty or whitespace format is replaced by "{0}" and stored back, so a value
                // of 3 gives the caption "3".
                if (String.IsNullOrWhiteSpace(ValueFormat))
                    ValueFormat = "{0}";
                if (Value != null)
                    Caption = String.Format(ValueFormat, Value);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
