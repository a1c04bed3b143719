/*
 * Turns a table template and a set of named data values into a grid model for HTML rendering.
 * BuildLayoutElements first gives every template cell that has items a row, column and spans, then
 * applies the template's empty-value rules. BuildTableLayout then sizes each row and column and
 * builds one cell view per occupied position, with padding only between cells. Each cell's item
 * templates become text elements, formatted field values or images. Values are looked up by name,
 * ignoring case, in the DataPair array. The classes at the end are plain holders for the resulting
 * grid, cells and text elements.
 */
using NorbeTix.UI.Utilities;
using RalroRel.Helpers;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public partial class TableView
    {
        /// <summary>
        /// Row and column counts are the largest layout Row and Column plus one. Removed cells sit
        /// at -1 and so never raise them. For example, cells at (0,0) and (2,1) give 3 rows and 2
        /// columns. With no cells, or with every cell removed, both counts are 0 and an empty grid
        /// is returned.
        /// </summary>
        public TableGrid BuildTableLayout(DataPair[] dataSource, TableTemplate tableTemplate, ImageInfoExtension imageInfoExtension)
        {
            var tableLayoutInfo = BuildLayoutElements(dataSource, tableTemplate);
            var tableGrid = new TableGrid();
            var paddingThickness = new Thickness(tableTemplate.PaddingLeft, tableTemplate.PaddingTop, tableTemplate.PaddingRight, tableTemplate.PaddingBottom);
            var rowCount = tableLayoutInfo.Count > 0 ? tableLayoutInfo.Max(element => element.Row) + 1 : 0;
            var maxColumnCount = tableLayoutInfo.Count > 0 ? tableLayoutInfo.Max(element => element.Column) + 1 : 0;

            for (int column = 0; column < maxColumnCount; column++)
            {
                // Columns are sized Auto unless the template configures a width for this index.
                // The index is the column's final position after shifts and collapses, not the
                // cell's original column.
                var columnWidth = new GridLength(1, GridUnitType.Auto);
                var columnInfo = (tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == column);
                if (columnInfo != null && columnInfo.Width.HasValue)
                {
                    columnWidth = new GridLength(columnInfo.Width.Value);
                }
                tableGrid.ColumnDefinitions.Add(columnWidth);
            }

            for (int row = 0; row < rowCount; row++)
            {
                var rowWidth = new GridLength(1, GridUnitType.Auto);
                var rowInfo = (tableTemplate.ConfiguredRows ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == row);
                if (rowInfo != null && rowInfo.Height.HasValue)
                {
                    rowWidth = new GridLength(rowInfo.Height.Value);
                }
                tableGrid.RowDefinitions.Add(rowWidth);

                // Padding is rebuilt for each row so that the table's outer edges get none. With 3
                // rows, row 0 gets only bottom padding, row 1 gets top and bottom, and row 2 gets
                // only top.
                paddingThickness = new Thickness(0);
                if (row > 0)
                {
                    paddingThickness.Top = tableTemplate.PaddingTop;
                }
                if (row < rowCount - 1)
                {
                    paddingThickness.Bottom = tableTemplate.PaddingBottom;
                }

                for (var column = 0; column < maxColumnCount; column++)
                {
                    // Left padding is set once the first column has passed and stays set for the
                    // rest of the row. Right padding is cleared explicitly on the last column,
                    // because earlier columns in the row set it.
                    if (column > 0)
                    {
                        paddingThickness.Left = tableTemplate.PaddingLeft;
                    }

                    if (column < maxColumnCount - 1)
                    {
                        paddingThickness.Right = tableTemplate.PaddingRight;
                    }
                    else
                    {
                        paddingThickness.Right = 0;
                    }

                    // Positions with no layout element are left empty, and removed cells at -1
                    // never match. If two elements share a position, only the first in list order
                    // is rendered.
                    var layoutElement = tableLayoutInfo.FirstOrDefault(item => item.Row == row && item.Column == column);
                    if (layoutElement == null) continue;
                    var cellView = BuildTableCellView(layoutElement, dataSource, paddingThickness, imageInfoExtension);
                    // A cell whose templates all produced no element is not added. Its row and
                    // column definitions still stay in the grid.
                    if (cellView.ItemsCount > 0)
                    {
                        tableGrid.Children.Add(cellView);
                    }
                }
            }

            return tableGrid;
        }

        /// <summary>
        /// The cell's margin is the layout padding plus the style's own margin. For example,
        /// padding Left 4 and style MarginLeft 2 give a left margin of 6. A missing style falls
        /// back to the default template style.
        /// </summary>
        private TableCellView BuildTableCellView(TableCellLayoutInfo layoutElement, DataPair[] dataSource, Thickness cellPadding, ImageInfoExtension imageInfoExtension)
        {
            var tableCell = new TableCellView();
            tableCell.Row = layoutElement.Row;
            tableCell.Column = layoutElement.Column;
            
            // Spans are copied only when greater than 1. A span of 0 from the None behaviour, or a
            // span of 1, leaves the view's default.
            if (layoutElement.RowSpan > 1)
            {
                tableCell.RowSpan = layoutElement.RowSpan;
            }
            if (layoutElement.ColumnSpan > 1)
            {
                tableCell.ColumnSpan = layoutElement.ColumnSpan;
            }
            var style = layoutElement.Style ?? CellTemplateStyleUtils.GetDefaultTemplateStyle();
            tableCell.Margin = new Thickness
            {
                Left = cellPadding.Left + style.MarginLeft,
                Top = cellPadding.Top + style.MarginTop,
                Right = cellPadding.Right + style.MarginRight,
                Bottom = cellPadding.Bottom + style.MarginBottom,
            };

            tableCell.Background = style.HasBackground ? style.Background : null;
            tableCell.BorderBrush = style.HasBorder ? style.Border : null;
            // A border is drawn one unit thick only when the style has a border colour.
            if (tableCell.BorderBrush != null)
            {
                tableCell.BorderThickness = new Thickness(1);
            }
            tableCell.HorizontalContentAlignment = style.HorizontalAlignment;

            if (style.Width.HasValue)
            {
                tableCell.Width = style.Width.Value;
            }
            if (style.Height.HasValue)
            {
                tableCell.Height = style.Height.Value;
            }
            if (style.TextAttributes != null)
            {
                tableCell.Foreground = style.TextAttributes.LabelColor;
                tableCell.Foreground = style.TextAttributes.LabelColor;
                tableCell.FontFamilyName = style.TextAttributes.FontFamily;
                tableCell.FontSize = style.TextAttributes.FontSize;
                // Weight is either Bold or Light, and italic is either Italic or Regular. No other
                // weights or styles come from the template.
                tableCell.FontWeight = style.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Light;
                tableCell.FontStyle = style.TextAttributes.IsItalic ? FontStyle.Italic : FontStyle.Regular;
            }

            // Templates that yield null are skipped, so ItemsCount counts only the elements
            // actually built.
            foreach (var cellDataTemplate in layoutElement.CellDataTemplateList)
            {
                var element = BuildCellDataTemplateElement(cellDataTemplate, dataSource, imageInfoExtension);
                if (element != null)
                {
                    tableCell.AddChildren(element);
                }
            }
            return tableCell;
        }

        /// <summary>
        /// A null or empty format falls back to "{0}", which is the value's plain string form.
        /// Formatting uses the current culture, so "{0:N2}" with 3.5 gives "3.50" under an English
        /// culture. A malformed format throws FormatException from string.Format.
        /// </summary>
        private static string GetFormatedText(string format, object value)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "{0}";
            }

            return string.Format(format, value);
        }

        /// <summary>
        /// The element of one template of a cell: static text, a field's formatted value, an image,
        /// or an empty styled element for a spacer; null for a template of another kind.
        /// </summary>
        private object BuildCellDataTemplateElement(CellDataTemplate template, DataPair[] dataSource, ImageInfoExtension imageInfoExtension)
        {
            // The checks run in this order and the first type that matches wins.
            if (template is CellTextTemplate textTemplate)
                return BuildTextElement(textTemplate, dataSource);
            if (template is CellImageTemplate imageTemplate)
                return BuildImageElement(imageTemplate, dataSource, imageInfoExtension);
            if (template is CellFieldTemplate fieldTemplate)
                return BuildDataElement(fieldTemplate, dataSource);
            if (template is CellSpacerTemplate)
                return BuildCellTextElement(template);
            return null;
        }

        private object BuildTextElement(CellTextTemplate template, DataPair[] dataSource)
        {
            var cellElement = BuildCellTextElement(template);
            if (cellElement != null)
            {
                cellElement.Text = template.Text;
            }
            return cellElement;
        }
        
        /// <summary>
        /// A missing field and a field whose value is null are treated the same and show the
        /// template's NullString. If NullString is also null, no element is built. A cell holding
        /// only such fields then ends up empty and is dropped in BuildTableLayout.
        /// </summary>
        private object BuildDataElement(CellFieldTemplate template, DataPair[] dataSource)
        {
            object result = null;
            var value = GetValue(dataSource ?? new DataPair[0], template.FieldName);
            var text = value == null ? template.NullString : GetFormatedText(template.StringFormat, value);
            if (text != null)
            {
                var cellElement = BuildCellTextElement(template);
                if (cellElement != null)
                {
                    cellElement.Text = text;
                }
                result = cellElement;
            }
            return result;
        }

        /// <summary>
        /// A byte array is deserialized and replaces the value only if it yields a ReportImageData,
        /// or a DataPair whose OutputValue is one. Any other result leaves the raw bytes, which
        /// then fall through to the template's static image.
        /// </summary>
        private SilverImage BuildImageElement(CellImageTemplate template, DataPair[] dataSource, ImageInfoExtension imageInfoExtension)
        {
            var value = GetValue(dataSource ?? new DataPair[0], template.FieldName);
            if (value is byte[])
            {
                var deserializedImageDataObject = ObjectGraphSerializer.Deserialize(value as byte[]);
                if (deserializedImageDataObject is ReportImageData)
                {
                    value = deserializedImageDataObject;
                }
                else if (deserializedImageDataObject is DataPair)
                {
                    var pair = deserializedImageDataObject as DataPair;
                    if (pair != null && pair.OutputValue is ReportImageData)
                    {
                        value = pair.OutputValue;
                    }
                }
            }

            // The string after the prefix is split on "|:|" into URL or MIME text, width and
            // height. For example, "__IMAGEDATA:a.png|:|120|:|0" gives width 120. Its height of 0
            // is not positive, so it falls back to DefaultHeight, or to 75. Parsing uses the
            // current culture.
            if (value is string && value != null && ((string)value).StartsWith("__IMAGEDATA:"))
            {
                //Backwards compatibility for pre 7.3 imagedata string
                var imageData = ((string)value).Substring("__IMAGEDATA:".Length).Split(new[] { "|:|" }, StringSplitOptions.None);
                var imageControl = new SilverImage();
                imageControl.ImageStretch = Stretch.UniformToFill;
                double temp;
                if (imageData.Length >= 2 && Double.TryParse(imageData[1].Trim(), out temp) && temp > 0)
                {
                    imageControl.Width = temp;
                }
                else if (template.DefaultWidth > 0)
                {
                    imageControl.Width = template.DefaultWidth;
                }
                else imageControl.Width = 75;

                if (imageData.Length >= 3 && Double.TryParse(imageData[2].Trim(), out temp) && temp > 0)
                {
                    imageControl.Height = temp;
                }
                else if (template.DefaultHeight > 0)
                {
                    imageControl.Height = template.DefaultHeight;
                }
                else imageControl.Height = 75;

                // The URL is taken only when the string has at least two parts. A string without a
                // separator yields an image with fallback sizes and no URL.
                var urlOrMime = (imageData.Length >= 2 ? imageData[0] : String.Empty).Trim();

                if (!string.IsNullOrWhiteSpace(urlOrMime))
                {
                    imageControl.ImageUrl = urlOrMime;
                }
                return imageControl;
            }
            else if (value is ReportImageData && value != null)
            {
                var imageData = (ReportImageData)value;
                var imageControl = new SilverImage();
                imageControl.ImageStretch = Stretch.UniformToFill;
                // Size falls back in order: the image's own positive size, then the template's
                // positive default, then 75. For example, Width 0 with DefaultWidth 0 gives 75.
                if (imageData.Width > 0)
                {
                    imageControl.Width = imageData.Width;
                }
                else if (template.DefaultWidth > 0)
                {
                    imageControl.Width = template.DefaultWidth;
                }
                else imageControl.Width = 75;

                if (imageData.Height > 0)
                {
                    imageControl.Height = imageData.Height;
                }
                else if (template.DefaultHeight > 0)
                {
                    imageControl.Height = template.DefaultHeight;
                }
                else imageControl.Height = 75;

                if (!string.IsNullOrWhiteSpace(imageData.ImageUrl))
                {
                    imageControl.ImageUrl = imageData.ImageUrl;
                }

                return imageControl;
            }
            else if (template.Image != null)
            {
                return new SilverImage()
                {
                    ImageStretch = Stretch.UniformToFill,
                    Width = template.DefaultWidth,
                    Height = template.DefaultHeight,
                    ImageUrl = imageInfoExtension.GetImage(template.Image)
                };
            }
            // Returning null here means the cell gets no element for this template.
            return null;
        }


        /// <summary>
        /// Builds a styled, empty text element that callers fill with text. Spacer templates use it
        /// as it is, as blank styled space.
        /// </summary>
        private TableCellTextElement BuildCellTextElement(CellDataTemplate template)
        {
            var cellElement = new TableCellTextElement();

            var style = template.Style ?? CellTemplateStyleUtils.GetDefaultTemplateStyle();
            cellElement.Background = style.HasBackground ? style.Background : null;
            cellElement.BorderBrush = style.HasBorder ? style.Border : null;
            if (cellElement.BorderBrush != null)
            {
                cellElement.BorderThickness = new Thickness(1);
            }
            
            cellElement.HorizontalContentAlignment = style.HorizontalAlignment;
            cellElement.VerticalContentAlignment = style.VerticalAlignment;
            
            // Only NoWrap maps to NoWrap. Every other wrapping setting of the template becomes
            // Wrap.
            cellElement.TextWrapping = style.TextWrapping == TorveNor.Design.Report.TextWrapping.NoWrap? TextWrapping.NoWrap : TextWrapping.Wrap;
            if (style.Width.HasValue)
            {
                cellElement.Width = style.Width.Value;
            }
            if (style.Height.HasValue)
            {
                cellElement.Height = style.Height.Value;
            }
            if (style.TextAttributes != null)
            {
                cellElement.Foreground = style.TextAttributes.LabelColor;
                cellElement.FontFamilyName = style.TextAttributes.FontFamily;
                cellElement.FontSize = style.TextAttributes.FontSize;
                cellElement.FontWeight = style.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Light;
                // Font style and decoration are carried as strings. Each is either the enum
                // member's string form or the fixed "normal" or "none".
                cellElement.FontStyle = style.TextAttributes.IsItalic ? FontStyle.Italic.ToString() : "normal";
                cellElement.TextDecorations = style.TextAttributes.IsUnderlined ? TextDecorations.Underline.ToString() : "none";
                // A null limit becomes 0. The limit is only set when the style has text
                // attributes, and otherwise keeps its default of 0.
                cellElement.TextMaxChars = style.TextMaxChars ?? 0;
            }

            return cellElement;
        }

        /// <summary>
        /// Builds one layout entry per template cell that has items, then applies the template's
        /// empty-value rules in a fixed order: per-cell shifts, then row deletes, then column
        /// deletes, then spans. A removed cell is not taken out of the list. Its Row and Column
        /// are set to -1, and the lookup by position in BuildTableLayout never matches it, so it is
        /// not rendered.
        /// </summary>
        private List<TableCellLayoutInfo> BuildLayoutElements(DataPair[] data, TableTemplate tableTemplate)
        {
            var result = new List<TableCellLayoutInfo>();
            var cells = tableTemplate.Cells ?? new CellTemplate[0];
            int maxRow = 0;
            int maxColumn = 0;
            // Cells without items get no layout entry at all. maxRow and maxColumn come from the
            // template positions of the remaining cells before any shift. They bound the shift
            // loops and the AllCells and AllFreeCells spans below.
            foreach (var cell in cells)
            {
                if (ArrayUtilities.IsEmpty(cell.Items))
                    continue;
                maxRow = Math.Max(maxRow, cell.Row);
                maxColumn = Math.Max(maxColumn, cell.Column);
                var layoutInfo = new TableCellLayoutInfo(cell);
                foreach (CellDataTemplate cellData in layoutInfo.CellDataTemplateList)
                {
                    // UseMergeData is true when any item is a field template. HasValue is true
                    // when at least one of those fields has a non-null value. A cell with only
                    // static text is therefore never treated as empty.
                    layoutInfo.UseMergeData |= (cellData is CellFieldDataTemplate);
                    if (cellData is CellFieldDataTemplate)
                    {
                        var value = GetValue(data ?? new DataPair[0], ((CellFieldDataTemplate)cellData).FieldName);
                        layoutInfo.HasValue |= (value != null);
                    }
                }
                result.Add(layoutInfo);
            }
            // The snapshot fixes the order of the shift and span passes. It holds the same objects
            // as result, so position changes made through either are seen by both.
            var layoutItems = result.ToArray();

            foreach (var layoutInfo in layoutItems)
            {
                // A cell counts as empty only if it has a null-value behaviour, uses data fields
                // and none of them has a value.
                if (layoutInfo.NullValueBehavior != CellBehavior.None && layoutInfo.UseMergeData && !layoutInfo.HasValue)
                {
                    if (layoutInfo.NullValueBehavior == CellBehavior.MoveRightCellLeft)
                    {
                        // Every later cell in the same row moves one column left. For example, if
                        // the cell at column 1 is empty, the cells at columns 2 and 3 become 1 and
                        // 2. Each index is looked up after the earlier moves, so each cell moves
                        // exactly once.
                        for (int index = layoutInfo.Column + 1; index <= maxColumn; index++)
                        {
                            var item = result.FirstOrDefault(candidate => candidate.Row == layoutInfo.Row && candidate.Column == index);
                            if (item != null)
                            {
                                item.Column--;
                            }
                        }
                    }
                    else if (layoutInfo.NullValueBehavior == CellBehavior.MoveBottomCellUp)
                    {
                        // Same shift as above, applied down the column. Each cell below the empty
                        // one moves up a row.
                        for (int index = layoutInfo.Row + 1; index <= maxRow; index++)
                        {
                            var item = result.FirstOrDefault(candidate => candidate.Row == index && candidate.Column == layoutInfo.Column);
                            if (item != null)
                            {
                                item.Row--;
                            }
                        }
                    }

                    // The empty cell is marked removed only after shifting, because the loops
                    // above read its Row and Column.
                    layoutInfo.Column = layoutInfo.Row = -1;
                }
            }


            // A configured row with CollapseWhenNull is removed only if every cell now at that
            // index is an empty data cell. A single static or filled cell keeps the row. The index
            // is matched after the shifts, and the remaining rows are not renumbered.
            foreach (var slotInfo in tableTemplate.ConfiguredRows ?? new TableSlotInfo[0])
            {
                if (slotInfo.NullValueBehavior == TableSlotBehavior.CollapseWhenNull)
                {
                    var useEmptyData = true;
                    foreach (var item in result.Where(item => item.Row == slotInfo.Index))
                    {
                        useEmptyData &= item.UseMergeData && !item.HasValue;
                        if (!useEmptyData)
                        {
                            break;
                        }
                    }
                    if (useEmptyData)
                    {
                        foreach (var item in result.Where(item => item.Row == slotInfo.Index))
                        {
                            item.Column = item.Row = -1;
                        }

                    }
                }
            }
            // Same rule as the row collapse, applied to configured columns by their index.
            foreach (var slotInfo in tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0])
            {
                if (slotInfo.NullValueBehavior == TableSlotBehavior.CollapseWhenNull)
                {
                    var useEmptyData = true;
                    foreach (var item in result.Where(item => item.Column == slotInfo.Index))
                    {
                        useEmptyData &= item.UseMergeData && !item.HasValue;
                        if (!useEmptyData)
                        {
                            break;
                        }
                    }
                    if (useEmptyData)
                    {
                        foreach (var item in result.Where(item => item.Column == slotInfo.Index))
                        {
                            item.Column = item.Row = -1;
                        }

                    }
                }
            }

            // Spans are resolved after all removals, using current positions. None sets the span
            // to 0, which BuildTableCellView then ignores.
            foreach (var layoutInfo in layoutItems)
            {
                if (layoutInfo.ColumnSpanBehavior == SpanBehavior.None)
                {
                    layoutInfo.ColumnSpan = 0;
                }
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.Specified)
                {
                    // Specified keeps the cell's configured span and removes the cells it covers
                    // in its row. For example, a cell at column 1 with span 3 removes the cells at
                    // columns 2 and 3.
                    foreach (var item in result.Where(item => item.Row == layoutInfo.Row && item.Column > layoutInfo.Column && item.Column < layoutInfo.Column + layoutInfo.ColumnSpan))
                    {
                        item.Column = item.Row = -1;
                    }
                }
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.AllCells)
                {
                    // AllCells spans to the last original column and removes every later cell in
                    // the row. For example, with maxColumn 4, a cell at column 1 gets a span of 4.
                    layoutInfo.ColumnSpan = maxColumn - layoutInfo.Column + 1;
                    foreach (var item in result.Where(item => item.Row == layoutInfo.Row && item.Column > layoutInfo.Column))
                    {
                        item.Column = item.Row = -1;
                    }
                }
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.AllFreeCells)
                {
                    // AllFreeCells spans up to the first cell in list order that lies to the right
                    // and has templates, without removing anything. For example, from column 1
                    // with that cell at column 3, the span is 2. If there is no such cell, the
                    // span reaches the last original column.
                    var item = result.FirstOrDefault(candidate => candidate.Row == layoutInfo.Row && candidate.Column > layoutInfo.Column && candidate.CellDataTemplateList.Count > 0);
                    if (item == null)
                    {
                        layoutInfo.ColumnSpan = maxColumn - layoutInfo.Column + 1;
                    }
                    else
                    {
                        layoutInfo.ColumnSpan = item.Column - layoutInfo.Column;
                    }
                }

                // Row spans follow the same four rules as column spans, applied down the cell's
                // column.
                if (layoutInfo.RowSpanBehavior == SpanBehavior.None)
                {
                    layoutInfo.RowSpan = 0;
                }
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.Specified)
                {
                    foreach (var item in result.Where(item => item.Column == layoutInfo.Column && item.Row > layoutInfo.Row && item.Row < layoutInfo.Row + layoutInfo.RowSpan))
                    {
                        item.Column = item.Row = -1;
                    }
                }
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.AllCells)
                {
                    layoutInfo.RowSpan = maxRow - layoutInfo.Row + 1;
                    foreach (var item in result.Where(item => item.Column == layoutInfo.Column && item.Row > layoutInfo.Row))
                    {
                        item.Column = item.Row = -1;
                    }
                }
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.AllFreeCells)
                {
                    var item = result.FirstOrDefault(candidate => candidate.Column == layoutInfo.Column && candidate.Row > layoutInfo.Row && candidate.CellDataTemplateList.Count > 0);
                    if (item == null)
                    {
                        layoutInfo.RowSpan = maxRow - layoutInfo.Row + 1;
                    }
                    else
                    {
                        layoutInfo.RowSpan = item.Row - layoutInfo.Row;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Names are matched by ordinal comparison, ignoring case. With duplicate names the first
        /// pair wins. A missing name returns null, the same as a null value. Callers pass an empty
        /// array in place of null data.
        /// </summary>
        private object GetValue(IEnumerable<DataPair> data, string propertyName)
        {
            var element = data.FirstOrDefault(item => String.Compare(item.Name, propertyName, StringComparison.OrdinalIgnoreCase) == 0);
            if (element == null)
            {
                return null;
            }
            return element.OutputValue;
        }
    }

    #region Helper Classes

    /// <summary>
    /// Holds the final grid: one length per column and per row, and only the cell views that
    /// contain at least one element.
    /// </summary>
    public class TableGrid
    {
        public List<GridLength> ColumnDefinitions = new List<GridLength>();
        public List<GridLength> RowDefinitions = new List<GridLength>();
        public List<TableCellView> Children = new List<TableCellView>();
    }

    /// <summary>
    /// Holds one rendered cell. Row and Column are zero-based grid positions, and RowSpan and
    /// ColumnSpan stay 0 unless a span above 1 was set.
    /// </summary>
    public class TableCellView
    {
        public double Width;
        public double Height;
        public double FontSize;
        public FontWeights FontWeight;
        public FontStyle FontStyle;

        public Thickness BorderThickness { get; set; }
        public DesignerColor Background { get; set; }
        public DesignerColor BorderBrush { get; set; }
        public DesignerColor Foreground { get; set; }
        public Thickness Margin { get; set; }

        public string FontFamilyName { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public TemplateHorizontalAlignment HorizontalContentAlignment { get; set; }

        public void AddChildren(Object element)
        {
            this.children?.Add(element);
        }

        /// <summary>
        /// Counts the elements added through AddChildren. BuildTableLayout uses it to drop cells
        /// that came out empty.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return this.children.Count;
            }
        }

        public List<Object> children = new List<Object>();
    }

    /// <summary>
    /// Holds one text, field or spacer element. Width and Height start as NaN and are set only when
    /// the style gives a size.
    /// </summary>
    public class TableCellTextElement
    {
        public string Text { get; set; }
        public double FontSize;
        public FontWeights FontWeight;
        public string FontStyle;
        public TextAlignment TextAlignment { get; set; }
        public int TextMaxChars { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public Thickness BorderThickness { get; set; }
        public DesignerColor Background { get; set; }
        public DesignerColor BorderBrush { get; set; }
        public DesignerColor Foreground { get; set; }
        public Thickness Margin { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public TemplateHorizontalAlignment HorizontalContentAlignment { get; set; }
        public TemplateVerticalAlignment VerticalContentAlignment { get; set; }
        public string FontFamilyName { get; set; }
        public String TextDecorations = String.Empty;
        public double Width = double.NaN;
        public double Height = double.NaN;
    }

    /// <summary>
    /// Returns the value unchanged when it is a horizontal or vertical template alignment. Any
    /// other value, including null, throws InvalidOperationException.
    /// </summary>
    public class TemplateAlignmentConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TemplateHorizontalAlignment)
            {
                return ((TemplateHorizontalAlignment)value);
            }
            if (value is TemplateVerticalAlignment)
            {
                return ((TemplateVerticalAlignment)value);
            }
            throw new InvalidOperationException("Invalid value to convert.");
        }
    }

    #endregion
}
