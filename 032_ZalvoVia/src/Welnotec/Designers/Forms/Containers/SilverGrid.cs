/*
 * Holds a designer grid container: its column and row definitions, its margins and the children
 * placed into cells. It turns these into client data, stored settings and a print-export layout
 * grid. Rows and Columns can also be set through text definitions, which are parsed into layout
 * entities and passed back through the same setters, so both change notifications fire.
 * SaveChildInfo writes each child's placement. Reading it back only collects children between
 * BeforeRead and ReadComplete, which subscribe and unsubscribe the handler that fills Children.
 * Export walks the children in row-then-column order and pads gaps with empty cells, so each
 * exported row lists its cells left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;

using NorbeTix.UI.Forms;

using Welnotec.Components;
using Welnotec.Designers.Forms.Containers.Internals;

namespace Welnotec.Designers.Forms.Containers
{
    [CategoryInDialog("Advanced Layout")]
    public class SilverGrid : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainer, IFormComponent, IPrintExport
    {
        #region Properties

        /// <summary>
        /// Sends placement-only copies of the in-range children. ToClientData clears each copy's
        /// Child, so the client receives cell coordinates and spans but no component. The result is
        /// null when Children is null.
        /// </summary>
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
            => SanitizedChildren()?.Select(c => c.ToClientData()).ToArray();

        /// <summary>
        /// Keeps children whose starting cell lies inside the grid. In a three-column grid, Column
        /// 2 is kept but Column 3 or -1 is not. Spans are not checked here, so a kept child may
        /// still reach past the last row or column. Returns null when Children is null.
        /// </summary>
        private SilverContainerChildInfo[] SanitizedChildren()
        {
            var result = Children
                ?.Where(child => child.Column > -1 && child.Column < Columns.Length &&
                                 child.Row > -1 && child.Row < Rows.Length)
                .ToArray();
            return result;
        }

        [ClientOption]
        [PropertyClassification(0, "Columns", "Grid Setup")]
        [WritableValue]
        [LinkArrayEditor(default(ArraySortOrder))]
        public SilverGridColumn[] Columns
        {
            // ShouldSetColumns always returns true, so every assignment stores the array and
            // raises both notifications, even when the same array is assigned again.
            // AdvancedColumnDefinitions is notified too because its text is computed from Columns.
            get { BeforeGetColumns(); return columns; }
            set
            {
                if (!ShouldSetColumns(value))
                    return;

                SetColumns(value);
                OnPropertyChanged(nameof(Columns));
                OnPropertyChanged(nameof(AdvancedColumnDefinitions));
            }
        }

        [ClientOption]
        [PropertyClassification(1, "Rows", "Grid Setup")]
        [WritableValue]
        [LinkArrayEditor(default(ArraySortOrder))]
        public SilverGridRow[] Rows
        {
            get { BeforeGetRows(); return rows; }
            set
            {
                // As with Columns, every assignment is stored and announced, together with
                // AdvancedRowDefinitions, which is computed from Rows.
                if (!ShoulSetRows(value))
                    return;

                SetRows(value);
                OnPropertyChanged(nameof(Rows));
                OnPropertyChanged(nameof(AdvancedRowDefinitions));
            }
        }

        [PropertyClassification(1, "Advanced Rows", "Advanced Layout")]
        public string[] AdvancedRowDefinitions
        {
            // Each row is rendered through SilverGridLayoutEntity.ToString, so a Fixed 50 reads
            // "50", a Resize 2 reads "2*" and a Grow 30 reads "30+".
            get => Rows.Select(x => x.ToString()).ToArray();
            set
            {
                // Parses each text back into a row. A trailing "+" gives Grow, a trailing "*"
                // gives Resize and no marker gives Fixed; for example "30+" becomes Grow with size
                // 30 and "50" becomes Fixed with size 50. Null or empty entries are skipped. Text
                // that double.Parse cannot read throws before Rows is changed.
                var rows = new List<SilverGridRow>();
                foreach (var newValue in value)
                {
                    if (string.IsNullOrEmpty(newValue))
                        continue;
                    var trimmed = newValue;
                    var row = new SilverGridRow();
                    row.LayoutType = LayoutElementType.Fixed;
                    if (newValue.EndsWith("+"))
                    {
                        row.LayoutType = LayoutElementType.Grow;
                        trimmed = newValue.Replace("+", string.Empty);
                    }
                    if (newValue.EndsWith("*"))
                    {
                        row.LayoutType = LayoutElementType.Resize;
                        trimmed = newValue.Replace("*", string.Empty);
                    }
                    // double.Parse reads the number with the current culture, the same culture
                    // ToString uses to write it. Replace drops every occurrence of the marker, not
                    // only the trailing one.
                    row.RequestedSize = double.Parse(trimmed);
                    rows.Add(row);
                }

                // Assigning through Rows rather than the field raises the Rows and
                // AdvancedRowDefinitions notifications.
                Rows = rows.ToArray();
            }
        }

        [PropertyClassification(1, "Advanced Columns", "Advanced Layout")]
        public string[] AdvancedColumnDefinitions
        {
            get => Columns.Select(x => x.ToString()).ToArray();
            set
            {
                // Same parsing as AdvancedRowDefinitions, applied to columns: "2*" becomes Resize
                // 2, "30+" becomes Grow 30 and "50" becomes Fixed 50. Empty entries are skipped,
                // and unreadable numbers throw before Columns changes.
                var columns = new List<SilverGridColumn>();
                foreach (var newValue in value)
                {
                    if (string.IsNullOrEmpty(newValue))
                        continue;
                    var trimmed = newValue;
                    var column = new SilverGridColumn();
                    column.LayoutType = LayoutElementType.Fixed;
                    if (newValue.EndsWith("+"))
                    {
                        column.LayoutType = LayoutElementType.Grow;
                        trimmed = newValue.Replace("+", string.Empty);
                    }
                    if (newValue.EndsWith("*"))
                    {
                        column.LayoutType = LayoutElementType.Resize;
                        trimmed = newValue.Replace("*", string.Empty);
                    }
                    column.RequestedSize = double.Parse(trimmed);
                    columns.Add(column);
                }

                Columns = columns.ToArray();
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Inner Margin", "Grid Setup")]
        public double InnerMargin
        {
            get { return innerMargin; }
            set
            {
                // Only a real change stores the value and raises the notification; the same holds
                // for OuterMargin.
                if (innerMargin == value)
                    return;

                innerMargin = value;
                OnPropertyChanged(nameof(InnerMargin));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Outer Margin", "Grid Setup")]
        public double OuterMargin
        {
            get { return outerMargin; }
            set
            {
                if (outerMargin == value)
                    return;

                outerMargin = value;
                OnPropertyChanged(nameof(OuterMargin));
            }
        }

        /// <summary>
        /// Adds four placement keys after the base data, all named from the child's prefix. For
        /// example, prefix "c0" gives c0_column, c0_column_span, c0_row and c0_row_span. Children
        /// that are not SilverGridChildInfo get only the base data.
        /// </summary>
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            if (child is SilverGridChildInfo gridChild)
            {
                stream.Add($"{prefix}_column", gridChild.Column);
                stream.Add($"{prefix}_column_span", gridChild.ColumnSpan);
                stream.Add($"{prefix}_row", gridChild.Row);
                stream.Add($"{prefix}_row_span", gridChild.RowSpan);
            }
        }

        /// <summary>
        /// Has a handler only between BeforeRead and ReadComplete. While it has none, ReadChildInfo
        /// reads no placement keys.
        /// </summary>
        private event Action<SilverGridChildInfo> ChildRead;
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            // Reads the same four keys SaveChildInfo writes and wraps the child with them, so that
            // OnChildRead can append it to Children.
            if (ChildRead != null)
            {
                var column = stream.GetValue<int>($"{prefix}_column");
                var columnSpan = stream.GetValue<int>($"{prefix}_column_span");
                var row = stream.GetValue<int>($"{prefix}_row");
                var rowSpan = stream.GetValue<int>($"{prefix}_row_span");

                ChildRead(new SilverGridChildInfo(child, column, columnSpan, row, rowSpan));
            }
        }

        /// <summary>
        /// Replaced as a whole by Initialize, and cleared and refilled during a read.
        /// </summary>
        public List<SilverGridChildInfo> Children { get; private set; }
        #endregion

        #region fields

        private SilverGridColumn[] columns;
        private SilverGridRow[] rows;
        private double innerMargin = 0.0;
        private double outerMargin = 0.0;
        #endregion

        /// <summary>
        /// Starts with an empty list so that BeforeRead, SanitizedChildren and the IFormContainer
        /// view work before Initialize is called.
        /// </summary>
        public SilverGrid()
        {
            Children = new List<SilverGridChildInfo>();
        }

        /// <summary>
        /// Sets up the grid in one go: its rows, its columns and the children placed in them.
        /// </summary>
        public void Initialize(SilverGridRow[] rows, SilverGridColumn[] columns, SilverGridChildInfo[] children)
        {
            // Assigns through the properties so each raises its notifications. The children array
            // is copied into a new list, so later changes to the caller's array do not reach the
            // grid.
            Rows = rows;
            Columns = columns;
            Children = new List<SilverGridChildInfo>(children);
        }

        /// <summary>
        /// Adds a row sized like the last one. For an empty or null row list, a default row is
        /// used as the template and kept, so the result has two rows.
        /// </summary>
        public void DuplicateLastRow()
        {
            // Reads through the Rows property. When it is empty, the default row (Resize, size 20)
            // becomes both the template and the first entry.
            SilverGridRow[] currentRows = this.Rows;
            if (currentRows == null || currentRows.Length == 0)
            {
                currentRows = new SilverGridRow[] { new SilverGridRow() };
            }

            SilverGridRow last = currentRows.Last();
            // The copy gets a new Id plus the last row's type, limits and requested size. Concat
            // builds a new array, so the Rows setter raises its notifications for the longer list.
            SilverGridRow newRow = new SilverGridRow
            {
                Id = Guid.NewGuid(),
                LayoutType = last.LayoutType,
                MaxSize = last.MaxSize,
                MinSize = last.MinSize,
                RequestedSize = last.RequestedSize
            };
            this.Rows = currentRows.Concat(new SilverGridRow[] { newRow }).ToArray();
        }

        /// <summary>
        /// Adds a column sized like the last one, the same way as DuplicateLastRow.
        /// </summary>
        public void DuplicateLastColumn()
        {
            SilverGridColumn[] currentColumns = this.Columns;
            if (currentColumns == null || currentColumns.Length == 0)
            {
                currentColumns = new SilverGridColumn[] { new SilverGridColumn() };
            }

            SilverGridColumn last = currentColumns.Last();
            SilverGridColumn newColumn = new SilverGridColumn
            {
                Id = Guid.NewGuid(),
                LayoutType = last.LayoutType,
                MaxSize = last.MaxSize,
                MinSize = last.MinSize,
                RequestedSize = last.RequestedSize
            };
            this.Columns = currentColumns.Concat(new SilverGridColumn[] { newColumn }).ToArray();
        }

        #region methods
        /// <summary>
        /// These hooks back the Columns property and only store the value, always accept it, or do
        /// nothing, so no assignment is filtered; the row hooks below behave the same way.
        /// </summary>
        private void SetColumns(SilverGridColumn[] value)
        {
            columns = value;
        }

        private bool ShouldSetColumns(SilverGridColumn[] value)
        {
            return true;
        }

        private void BeforeGetColumns()
        {
        }

        private void SetRows(SilverGridRow[] value)
        {
            rows = value;
        }

        private bool ShoulSetRows(SilverGridRow[] value)
        {
            return true;
        }

        private void BeforeGetRows()
        {
        }

        /// <summary>
        /// Must run before the children are read. It empties Children and subscribes OnChildRead,
        /// so each ReadChildInfo call appends one child. Every call needs a matching ReadComplete;
        /// a second BeforeRead without one subscribes the handler again, and each child read
        /// afterwards is then added twice.
        /// </summary>
        public void BeforeRead()
        {
            Children.Clear();
            ChildRead += OnChildRead;
        }

        private void OnChildRead(SilverGridChildInfo obj)
        {
            Children.Add(obj);
        }

        /// <summary>
        /// Unsubscribes after the base work, so children read later by ReadChildInfo are no longer
        /// collected.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();
            ChildRead -= OnChildRead;
        }

        /// <summary>
        /// Exposes only the placed children that implement IFormComponent, in list order.
        /// </summary>
        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();

        /// <summary>
        /// Builds an ExportLayoutGrid. Fixed columns and rows keep their size in pixels, while
        /// Resize and Grow ones become percentages of the sum of non-fixed sizes. Children are
        /// emitted row by row, and empty one-by-one text cells fill the columns no placed child
        /// covers.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            IEnumerable<ExportLayoutGridColumn> columns = null;
            ExportDimension[] rows = null;
            IComparer<SilverGridChildInfo> comparer = new ChildComparer();
            IEnumerable<SilverGridChildInfo> sorted = SanitizedChildren().Cast<SilverGridChildInfo>().OrderBy(c => c, comparer).ToArray();

            double totalPercent = Columns
                .Where(c => c.LayoutType != LayoutElementType.Fixed)
                .Sum(c => c.RequestedSize);

            // Fixed columns map to pixel widths; the others map to percent widths.
            columns = Columns.Select(c => new ExportLayoutGridColumn()
            {
                RequestedWidth = new ExportDimension((c.LayoutType == LayoutElementType.Fixed) ? ExportDimensionType.Pixels : ExportDimensionType.Percent,
                                                            (c.LayoutType == LayoutElementType.Fixed) ? c.RequestedSize
                                                            : ((c.RequestedSize * 100.0) / (totalPercent)))
            });

            totalPercent = Rows
                .Where(r => r.LayoutType != LayoutElementType.Fixed)
                .Sum(r => r.RequestedSize);

            // For example, rows Fixed 100, Resize 1 and Grow 3 give totalPercent 4 and heights of
            // 100 px, 25 % and 75 %. When every row is Fixed the total is 0, but nothing divides
            // by it.
            rows = Rows.Select(r => new ExportDimension((r.LayoutType == LayoutElementType.Fixed) ? ExportDimensionType.Pixels : ExportDimensionType.Percent,
                                                            (r.LayoutType == LayoutElementType.Fixed) ? r.RequestedSize
                                                            : ((r.RequestedSize * 100.0) / (totalPercent)))).ToArray();

            // Indexed as [column, row]. A cell turns true once a child placed so far covers it, so
            // the padding loops below skip cells reached by a span from an earlier child.
            bool[,] occupiedCells = new bool[Columns.Length, Rows.Length];
            for (int i = 0; i < occupiedCells.GetLength(0); i++)
                for (int j = 0; j < occupiedCells.GetLength(1); j++)
                    occupiedCells[i, j] = false;

            List<ExportLayoutGridRow> exportRows = new List<ExportLayoutGridRow>();
            List<ExportLayoutGridCell> exportCells = new List<ExportLayoutGridCell>();
            // currentRow is the row whose cells are being collected. lastColumn is the first
            // column of that row not yet padded or filled.
            var currentRow = 0;
            var lastColumn = 0;
            foreach (var child in sorted)
            {

                // Marks every cell the child spans, clamped to the grid. For example, Column 1,
                // ColumnSpan 2, Row 0, RowSpan 2 marks columns 1 and 2 of rows 0 and 1; a span of
                // 0 marks nothing.
                for (int column = child.Column; column <= child.Column + child.ColumnSpan - 1 && column < occupiedCells.GetLength(0); column++)
                {
                    for (int row = child.Row; row <= child.Row + child.RowSpan - 1 && row < occupiedCells.GetLength(1); row++)
                    {
                        occupiedCells[column, row] = true;
                    }
                }

                // A child in a later row closes the current row. The row's uncovered columns from
                // lastColumn onwards get empty cells, and the row is emitted with the height at
                // that index. lastColumn then restarts at 0.
                if (child.Row != currentRow)
                {
                    for (int c = lastColumn; c < occupiedCells.GetLength(0); c++)
                    {
                        if (!occupiedCells[c, currentRow])
                        {
                            exportCells.Add(new ExportLayoutGridCell()
                            {
                                ColumnSpan = 1,
                                RowSpan = 1,
                                Content = new ExportText()
                                {
                                    Id = Guid.NewGuid().ToString(),
                                    Text = ""
                                }
                            });
                        }
                    }
                    exportRows.Add(new ExportLayoutGridRow()
                    {
                        RequestedHeight = (rows != null && rows.Length > currentRow) ? rows[currentRow] : null,
                        Cells = exportCells.ToArray()
                    });
                    //Übersprungene Zellen in weiteren zwischen liegenden Reihen auffüllen
                    exportCells = new List<ExportLayoutGridCell>();
                    currentRow++;
                    // Rows between the closed row and the child's row hold no children of their
                    // own, so every column not covered by a span from above gets an empty cell.
                    while (child.Row > currentRow)
                    {
                        for (int c = 0; c < occupiedCells.GetLength(0); c++)
                        {
                            if (!occupiedCells[c, currentRow])
                            {
                                exportCells.Add(new ExportLayoutGridCell()
                                {
                                    ColumnSpan = 1,
                                    RowSpan = 1,
                                    Content = new ExportText()
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        Text = ""
                                    }
                                });
                            }
                        }
                        exportRows.Add(new ExportLayoutGridRow()
                        {
                            RequestedHeight = (rows != null && rows.Length > currentRow) ? rows[currentRow] : null,
                            Cells = exportCells.ToArray()
                        });
                        exportCells = new List<ExportLayoutGridCell>();
                        currentRow++;
                    }
                    lastColumn = 0;
                }

                // Pads the uncovered columns between the previous child and this one. For example,
                // with lastColumn 0, a child at Column 2 and column 1 spanned from above, this
                // adds one empty cell, for column 0.
                for (int c = lastColumn; c < child.Column && c < occupiedCells.GetLength(0); c++)
                {
                    if (!occupiedCells[c, currentRow])
                    {
                        exportCells.Add(new ExportLayoutGridCell()
                        {
                            ColumnSpan = 1,
                            RowSpan = 1,
                            Content = new ExportText()
                            {
                                Id = Guid.NewGuid().ToString(),
                                Text = ""
                            }
                        });
                    }
                }

                // lastColumn is advanced after a child is placed, so padding before a later
                // child in the same row starts after the previous child.
                ExportLayoutGridCell cell = new ExportLayoutGridCell();
                cell.ColumnSpan = child.ColumnSpan;
                cell.RowSpan = child.RowSpan;
                // A child that cannot export, or whose export returns null, is replaced by blank
                // text. The text takes the child's requested width and height, or 42 by 42 pixels
                // when the child is not an IFormComponent.
                if (child.Child is IPrintExport exportChild)
                    cell.Content = exportChild.Export(context);
                if (cell.Content == null)
                {
                    double requestedWidth = 42.0;
                    double requestedHeight = 42.0;
                    if (child.Child is IFormComponent)
                    {
                        requestedWidth = ((IFormComponent)child.Child).RequestedWidth;
                        requestedHeight = ((IFormComponent)child.Child).RequestedHeight;
                    }
                    cell.Content = new ExportText()
                    {
                        Text = string.Empty,
                        Width = new ExportDimension(ExportDimensionType.Pixels, requestedWidth),
                        Height = new ExportDimension(ExportDimensionType.Pixels, requestedHeight)
                    };
                }
                exportCells.Add(cell);
                // Moves only one column past the child's start. The columns covered by its span
                // are already marked in occupiedCells, so the padding loops skip them.
                lastColumn = child.Column + 1;
            }

            //Letzte Reihe auffüllen
            exportRows.Add(new ExportLayoutGridRow()
            {
                RequestedHeight = (rows != null && rows.Length > currentRow) ? rows[currentRow] : null,
                Cells = exportCells.ToArray()
            });

            //Letzte übersprungene Reihen auffüllen
            while (Rows.Length - 1 > currentRow)
            {
                // Rows after the last child's row are emitted with no cells at all. With no
                // children, row 0 and every later row come out empty.
                currentRow++;
                exportRows.Add(new ExportLayoutGridRow()
                {
                    RequestedHeight = (rows != null && rows.Length > currentRow) ? rows[currentRow] : null,
                    Cells = new ExportLayoutGridCell[0]
                });
            }

            // The last collected row is added unconditionally and gets no empty cells after its
            // final child. With zero Rows, one row with a null height is still emitted.
            ExportElement export = new ExportLayoutGrid()
            {
                Rows = exportRows.ToArray(),
                Columns = columns.ToArray()
            };

            return export;
        }

        private sealed class ChildComparer : Comparer<SilverGridChildInfo>
        {

            /// <summary>
            /// Orders by Row, then by Column, both ascending. Children in the same cell compare
            /// equal, and OrderBy keeps their list order.
            /// </summary>
            public override int Compare(SilverGridChildInfo x, SilverGridChildInfo y)
            {
                int rowX = x.Row;
                int rowY = y.Row;
                if (rowX == rowY)
                {
                    int columnX = x.Column;
                    int columnY = y.Column;
                    return columnX.CompareTo(columnY);
                }
                else
                {
                    return rowX.CompareTo(rowY);
                }
            }
        }

        #endregion
    }
}
