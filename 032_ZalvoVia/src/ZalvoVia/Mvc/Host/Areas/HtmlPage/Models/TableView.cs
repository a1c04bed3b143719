/*
 * Turns a table template and a list of named data values into a grid model made of row and column
 * sizes plus positioned cell views. BuildLayoutElements first creates one layout record per
 * non-empty template cell. It then moves those records in place: it collapses cells whose data
 * fields came back empty, hides configured rows and columns that hold only such cells, and works
 * out spans. A Row and Column of -1 marks a record as dropped from the grid. BuildTableLayout then
 * sizes the grid from the surviving positions and builds a view for each slot, filling it with
 * text, data or image elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models {
    public partial class TableView {
        /// <summary>
        /// Layout records must be computed first, because the grid's row and column counts come
        /// from their final positions. When no template cell has items, the result is a grid with
        /// no definitions and no children.
        /// </summary>
        public TableGrid BuildTableLayout(DataPair[] dataSource, TableTemplate tableTemplate) {
            List<TableCellLayoutInfo> layoutElements = BuildLayoutElements(dataSource, tableTemplate);
            TableGrid silverRoot = new TableGrid();
            Thickness cellPadding = new Thickness(tableTemplate.PaddingLeft, tableTemplate.PaddingTop, tableTemplate.PaddingRight, tableTemplate.PaddingBottom);
            // The count is the highest surviving index plus one, so cells marked -1 do not raise
            // it. For example, cells at rows 0 and 2 plus a removed cell give rows = 3, and row 1
            // becomes an empty Auto row.
            int rows = layoutElements.Count > 0 ? layoutElements.Max(element => element.Row) + 1 : 0;
            int columns = layoutElements.Count > 0 ? layoutElements.Max(element => element.Column) + 1 : 0;
            for (int column = 0; column < columns; column++) {
                GridLength columnLength = new GridLength(1, GridUnitType.Auto);
                // A null ConfiguredColumns is treated as empty. The first entry whose Index
                // matches wins, and a column without a Width stays Auto sized.
                TableSlotInfo columnInfo = (tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == column);
                if (columnInfo != null && columnInfo.Width.HasValue)
                    columnLength = new GridLength(columnInfo.Width.Value);
                silverRoot.ColumnDefinitions.Add(columnLength);
            }
            for (int row = 0; row < rows; row++) {
                GridLength rowLength = new GridLength(1, GridUnitType.Auto);
                TableSlotInfo rowInfo = (tableTemplate.ConfiguredRows ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == row);
                if (rowInfo != null && rowInfo.Height.HasValue)
                    rowLength = new GridLength(rowInfo.Height.Value);

                silverRoot.RowDefinitions.Add(rowLength);

                // Padding is rebuilt for every row, which replaces the table-wide value set above
                // before it is ever used. Top padding applies only below the first row and bottom
                // padding only above the last, so a one-row table gets no vertical padding at all.
                cellPadding = new Thickness(0);
                if (row > 0)
                    cellPadding.Top = tableTemplate.PaddingTop;
                if (row < rows - 1)
                    cellPadding.Bottom = tableTemplate.PaddingBottom;
                for (int column = 0; column < columns; column++) {
                    // Left and right are not reset between columns within a row, so once set they
                    // carry on for the rest of that row.
                    if (column > 0)
                        cellPadding.Left = tableTemplate.PaddingLeft;
                    if (column < columns - 1)
                        cellPadding.Right = tableTemplate.PaddingRight;
                    // Each slot gets at most one view. Removed records at -1 never match here
                    // because both loops start at 0.
                    TableCellLayoutInfo layoutInfo = layoutElements.FirstOrDefault(item => item.Row == row && item.Column == column);
                    if (layoutInfo != null) {
                        TableCellView element = BuildTableCellView(layoutInfo, dataSource, cellPadding);
                        // A cell whose templates all produced null leaves its slot empty instead
                        // of adding a blank view.
                        if (element.ItemsCount > 0) {
                            silverRoot.Children.Add(element);
                        }
                    }
                }
            }
            return silverRoot;
        }

        /// <summary>
        /// Spans are copied only when they are greater than 1, so single-slot cells, and cells
        /// whose span pass set 0, keep the view's default of 0.
        /// </summary>
        private TableCellView BuildTableCellView(TableCellLayoutInfo layoutElement, DataPair[] dataSource, Thickness cellPadding) {
            TableCellView cellView = new TableCellView();
            cellView.Row = layoutElement.Row;
            cellView.Column = layoutElement.Column;
            if (layoutElement.RowSpan > 1) {
                cellView.RowSpan = layoutElement.RowSpan;
            }
            if (layoutElement.ColumnSpan > 1) {
                cellView.ColumnSpan = layoutElement.ColumnSpan;
            }

            // A cell without its own style is drawn with the shared default style, so every
            // property read below has a source.
            CellTemplateStyle templateStyle = layoutElement.Style;
            if (templateStyle == null) {
                templateStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
            }
            // The margin is the grid padding plus the style's own margin on each side. For
            // example, a left padding of 4 passed in and a style MarginLeft of 2 give a left
            // margin of 6.
            cellView.Margin = new Thickness(
                cellPadding.Left + templateStyle.MarginLeft,
                cellPadding.Top + templateStyle.MarginTop,
                cellPadding.Right + templateStyle.MarginRight,
                cellPadding.Bottom + templateStyle.MarginBottom);
            cellView.Background = templateStyle.HasBackground ? templateStyle.Background : null;
            cellView.BorderBrush = templateStyle.HasBorder ? templateStyle.Border : null;
            // A border is one unit thick and is drawn only when the style enables one.
            if (cellView.BorderBrush != null)
                cellView.BorderThickness = new Thickness(1);
            cellView.HorizontalContentAlignment = templateStyle.HorizontalAlignment;
            if (templateStyle.Width.HasValue)
                cellView.Width = templateStyle.Width.Value;
            if (templateStyle.Height.HasValue)
                cellView.Height = templateStyle.Height.Value;
            if (templateStyle.TextAttributes != null) {
                cellView.Foreground = templateStyle.TextAttributes.LabelColor;
                cellView.Foreground = templateStyle.TextAttributes.LabelColor;
                cellView.FontFamilyName = templateStyle.TextAttributes.FontFamily;
                cellView.FontSize = templateStyle.TextAttributes.FontSize;
                cellView.FontWeight = templateStyle.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                cellView.FontStyle = templateStyle.TextAttributes.IsItalic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
            }
            // Children are added in template-list order. Null results are skipped, so ItemsCount
            // counts only the elements actually produced.
            foreach (CellDataTemplate template in layoutElement.CellDataTemplateList) {
                object itemView = BuildCellDataTemplateElement(template, dataSource);
                if (itemView != null) {
                    cellView.AddChildren(itemView);
                }
            }
            return cellView;
        }

        /// <summary>
        /// A null or empty format falls back to "{0}", which prints the value's own text form.
        /// string.Format uses the current culture, so "{0:N2}" with 1234.5 gives "1,234.50" under
        /// en-US. A malformed format throws FormatException.
        /// </summary>
        private static string GetFormatedText(string format, object value) {
            if (string.IsNullOrEmpty(format))
                format = "{0}";
            return string.Format(format, value);
        }

        /// <summary>
        /// Static text comes straight from the template, with no data lookup; the style handling is
        /// shared with data fields through BuildCellTextElement.
        /// </summary>
        private object BuildTextElement(CellTextTemplate template, DataPair[] dataSource) {
            object result;
            TableCellTextElement textBlock = BuildCellTextElement(template);
            if (textBlock != null)
                textBlock.Text = template.Text;
            result = textBlock;
            return result;
        }

        private object BuildDataElement(CellFieldTemplate template, DataPair[] dataSource) {
            object result = null;
            // The field is looked up by name ignoring case. A null dataSource is treated as empty,
            // which yields a null value.
            object value = GetValue(dataSource ?? new DataPair[0], template.FieldName);
            // A missing value shows NullString. When that is also null, the method returns null
            // and the parent cell drops the element, while an empty string still produces an
            // element.
            string text = (value == null) ? template.NullString : GetFormatedText(template.StringFormat, value);
            if (text != null) {
                TableCellTextElement textBlock = BuildCellTextElement(template);
                if (textBlock != null)
                    textBlock.Text = text;
                result = textBlock;
            }
            return result;
        }

        /// <summary>
        /// The image comes from the field value in one of three forms: a serialized byte array, an
        /// encoded string or a ReportImageData. Failing those, the template's static image is used,
        /// and null is returned when there is none.
        /// </summary>
        private SilverImage BuildImageElement(CellImageTemplate template, DataPair[] dataSource) {
            object value = GetValue(dataSource ?? new DataPair[0], template.FieldName);
            // The byte array is unwrapped either to a ReportImageData or to a DataPair carrying
            // one. Any other result leaves value as the byte array, which then matches neither the
            // string branch nor the ReportImageData branch.
            if (value is byte[]) {
                object deserialized = ObjectGraphSerializer.Deserialize(value as byte[], ReferenceUpdatePolicy.Overwrite);
                if (deserialized is ReportImageData) {
                    value = deserialized;
                } else if (deserialized is DataPair) {
                    DataPair pair = deserialized as DataPair;
                    if (pair != null && pair.OutputValue is ReportImageData) {
                        value = pair.OutputValue;
                    }
                }
            }
            // IMAGEDATA encoding: "__IMAGEDATA:{imageUrl}|:|{width}|:|{height}"
            if (value is string && value != null && ((string)value).StartsWith("__IMAGEDATA:")) {
                // The text after the prefix is split on "|:|". For example,
                // "__IMAGEDATA:a.png|:|120|:|x" gives the parts "a.png", "120" and "x".
                string imgPayload = ((string)value).Substring("__IMAGEDATA:".Length);
                string[] imgDelim = new[] { "|:|" };
                string[] imgParts = imgPayload.Split(imgDelim, StringSplitOptions.None);
                SilverImage imgEl = new SilverImage();
                imgEl.ImageStretch = Stretch.UniformToFill;
                double imgW;
                // Width falls back in order: a positive parsed part 1, then a positive
                // DefaultWidth, then 75. Parsing uses the current culture. In the example above,
                // width is 120, and height falls through to the defaults because "x" does not
                // parse.
                if (imgParts.Length >= 2 && double.TryParse(imgParts[1].Trim(), out imgW) && imgW > 0) {
                    imgEl.Width = imgW;
                } else if (template.DefaultWidth > 0) {
                    imgEl.Width = template.DefaultWidth;
                } else {
                    imgEl.Width = 75;
                }
                double imgH;
                if (imgParts.Length >= 3 && double.TryParse(imgParts[2].Trim(), out imgH) && imgH > 0) {
                    imgEl.Height = imgH;
                } else if (template.DefaultHeight > 0) {
                    imgEl.Height = template.DefaultHeight;
                } else {
                    imgEl.Height = 75;
                }
                // A URL is taken only when there are at least two parts. "__IMAGEDATA:a.png"
                // splits into a single part, so it sets no URL and gets its size from the
                // defaults.
                string imgUrl = (imgParts.Length >= 2 ? imgParts[0] : string.Empty).Trim();
                if (!string.IsNullOrWhiteSpace(imgUrl)) {
                    imgEl.ImageUrl = imgUrl;
                }
                return imgEl;
            } else if (value is ReportImageData && value != null) {
                ReportImageData imageData = (ReportImageData)value;
                SilverImage imageElement = new SilverImage();
                imageElement.ImageStretch = Stretch.UniformToFill;
                // This uses the same fallback chain as the encoded string, but starts from the
                // width and height stored in the image data.
                if (imageData.Width > 0) {
                    imageElement.Width = imageData.Width;
                } else if (template.DefaultWidth > 0) {
                    imageElement.Width = template.DefaultWidth;
                } else {
                    imageElement.Width = 75;
                }
                if (imageData.Height > 0) {
                    imageElement.Height = imageData.Height;
                } else if (template.DefaultHeight > 0) {
                    imageElement.Height = template.DefaultHeight;
                } else {
                    imageElement.Height = 75;
                }
                if (!string.IsNullOrWhiteSpace(imageData.ImageUrl)) {
                    imageElement.ImageUrl = imageData.ImageUrl;
                }
                return imageElement;
            } else if (template.Image != null) {
                SilverImage imageElement = new SilverImage();
                imageElement.ImageStretch = Stretch.UniformToFill;
                imageElement.Width = template.DefaultWidth;
                imageElement.Height = template.DefaultHeight;
                imageElement.ImageUrl = HtmlHelperExtensions.GetImage(null, template.Image, null);
                return imageElement;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Builds a styled text element with no text set; both static text and data fields use it,
        /// and callers fill in Text afterwards.
        /// </summary>
        private TableCellTextElement BuildCellTextElement(CellDataTemplate template) {
            TableCellTextElement cellView = new TableCellTextElement();
            CellTemplateStyle templateStyle = template.Style;
            if (templateStyle == null) {
                templateStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
            }
            cellView.Background = templateStyle.HasBackground ? templateStyle.Background : null;
            cellView.BorderBrush = templateStyle.HasBorder ? templateStyle.Border : null;
            if (cellView.BorderBrush != null)
                cellView.BorderThickness = new Thickness(1);
            cellView.HorizontalContentAlignment = templateStyle.HorizontalAlignment;
            cellView.VerticalContentAlignment = templateStyle.VerticalAlignment;
            // Any wrapping mode other than Wrap is stored as NoWrap.
            cellView.TextWrapping = (templateStyle.TextWrapping == TextWrapping.Wrap) ? TextWrapping.Wrap : TextWrapping.NoWrap;
            if (templateStyle.Width.HasValue)
                cellView.Width = templateStyle.Width.Value;
            if (templateStyle.Height.HasValue)
                cellView.Height = templateStyle.Height.Value;
            // Font settings, decoration and the character limit are applied only when
            // TextAttributes exist. Otherwise Foreground and the font fields keep their defaults,
            // and a null TextMaxChars becomes 0.
            if (templateStyle.TextAttributes != null) {
                cellView.Foreground = templateStyle.TextAttributes.LabelColor;
                cellView.FontFamilyName = templateStyle.TextAttributes.FontFamily;
                cellView.FontSize = templateStyle.TextAttributes.FontSize;
                cellView.FontWeight = templateStyle.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                // The font style is stored as text: the enum name "Italic" or the literal
                // "normal".
                cellView.FontStyle = templateStyle.TextAttributes.IsItalic ? System.Drawing.FontStyle.Italic.ToString() : "normal";
                cellView.TextDecorations = templateStyle.TextAttributes.IsUnderlined ? TextDecorations.Underline.ToString() : "none";
                cellView.TextMaxChars = templateStyle.TextMaxChars ?? 0;
            }
            return cellView;
        }

        /// <summary>
        /// Three passes run in order over the same record objects: collapse empty data cells, hide
        /// empty configured rows and columns, then resolve spans. Each pass sees the positions left
        /// by the one before.
        /// </summary>
        private List<TableCellLayoutInfo> BuildLayoutElements(DataPair[] data, TableTemplate tableTemplate) {
            List<TableCellLayoutInfo> result = new List<TableCellLayoutInfo>();
            CellTemplate[] cells = tableTemplate.Cells ?? new CellTemplate[0];
            // These hold the highest row and column index of cells with items, not counts, and the
            // loops below use them as inclusive bounds.
            int rows = 0, columns = 0;
            foreach (CellTemplate cell in cells) {
                // Cells without items get no record, so they neither take a slot nor raise rows or
                // columns.
                if (ArrayUtilities.IsEmpty(cell.Items)) {
                    continue;
                }
                rows = Math.Max(rows, cell.Row);
                columns = Math.Max(columns, cell.Column);
                TableCellLayoutInfo info = new TableCellLayoutInfo(cell);
                // UseMergeData is set when any template is a field template, and HasValue when any
                // of those fields resolves to a non-null value. A cell with one empty field and
                // one filled field therefore has a value.
                foreach (CellDataTemplate dataTemplate in info.CellDataTemplateList) {
                    info.UseMergeData |= dataTemplate is CellFieldDataTemplate;
                    if (dataTemplate is CellFieldDataTemplate) {
                        object fieldValue = GetValue(data ?? new DataPair[0], ((CellFieldDataTemplate)dataTemplate).FieldName);
                        info.HasValue |= fieldValue != null;
                    }
                }

                result.Add(info);
            }
            // The array shares the same record objects as result, so shifts made through result
            // are visible when later records are visited in their original order.
            var resultWithoutMerge = result.ToArray();

            #region SlotsMergeData
            // A cell collapses only when it has a null-value behavior, uses field data and none of
            // its fields has a value.
            foreach (var layoutInfo in resultWithoutMerge) {
                if (layoutInfo.NullValueBehavior == CellBehavior.None) {
                    continue;
                }
                if (!layoutInfo.UseMergeData) {
                    continue;
                }
                if (layoutInfo.HasValue) {
                    continue;
                }
                if (layoutInfo.NullValueBehavior == CellBehavior.Left) {
                    // Each later cell in the same row moves one column left, up to the inclusive
                    // highest column. For example, with cells at columns 0, 1 and 2 where column 1
                    // is empty, the column-2 cell moves to 1.
                    for (int i = layoutInfo.Column + 1; i <= columns; i++) {
                        var layoutInfoOnColumn = result.FirstOrDefault(item => item.Row == layoutInfo.Row && item.Column == i);
                        if (layoutInfoOnColumn != null) {
                            layoutInfoOnColumn.Column--;
                        }
                    }
                } else if (layoutInfo.NullValueBehavior == CellBehavior.Top) {
                    // Each later cell in the same column moves up one row, up to the inclusive
                    // highest row.
                    for (int i = layoutInfo.Row + 1; i <= rows; i++) {
                        var layoutInfoOnRow = result.FirstOrDefault(item => item.Row == i && item.Column == layoutInfo.Column);
                        if (layoutInfoOnRow != null) {
                            layoutInfoOnRow.Row--;
                        }
                    }
                }
                // The empty cell is removed after the shift. Otherwise it and the shifted
                // neighbour would share one slot, and the grid's lookup could pick the empty one.
                layoutInfo.Column = layoutInfo.Row = -1;
            }
            var rowInfos = tableTemplate.ConfiguredRows ?? new TableSlotInfo[0];
            // A configured row is hidden when every cell in it uses field data and has none, so
            // one static or filled cell keeps the row. Index is compared with positions after the
            // shifts above.
            for (int i = 0; i < rowInfos.Length; i++) {
                var slotInfo = rowInfos[i];
                if (slotInfo.NullValueBehavior != TableSlotBehavior.None) {
                    bool isEmptyRow = true;
                    foreach (var layoutInfo in result.Where(item => item.Row == slotInfo.Index)) {
                        isEmptyRow &= (layoutInfo.UseMergeData && !layoutInfo.HasValue);
                        if (!isEmptyRow) {
                            break;
                        }
                    }
                    if (isEmptyRow) {
                        foreach (var layoutInfo in result.Where(item => item.Row == slotInfo.Index)) {
                            layoutInfo.Column = layoutInfo.Row = -1;
                        }
                    }
                }
            }
            // The column check runs after the row pass, so cells already hidden with their row sit
            // at -1 and are not counted here.
            var columnInfos = tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0];
            for (int i = 0; i < columnInfos.Length; i++) {
                var slotInfo = columnInfos[i];
                if (slotInfo.NullValueBehavior != TableSlotBehavior.None) {
                    bool isEmptyColumn = true;
                    foreach (var layoutInfo in result.Where(item => item.Column == slotInfo.Index)) {
                        isEmptyColumn &= (layoutInfo.UseMergeData && !layoutInfo.HasValue);
                        if (!isEmptyColumn) {
                            break;
                        }
                    }
                    if (isEmptyColumn) {
                        foreach (var layoutInfo in result.Where(item => item.Column == slotInfo.Index)) {
                            layoutInfo.Column = layoutInfo.Row = -1;
                        }
                    }
                }
            }
            #endregion

            #region SlotsSpan
            // Spans are worked out after collapsing, from the compacted positions. rows and
            // columns still hold the highest indexes found before any shifting.
            foreach (TableCellLayoutInfo layoutInfo in resultWithoutMerge) {
                if (layoutInfo.ColumnSpanBehavior == SpanBehavior.None) {
                    // A span of 0 makes BuildTableCellView leave the view's span unset.
                    layoutInfo.ColumnSpan = 0;
                } else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.Fit) {
                    // Fit span keeps the configured ColumnSpan and pushes the cells it covers out
                    // of the grid by setting their Row and Column to -1.
                    foreach (var col in result.Where(item => item.Row == layoutInfo.Row
                        && item.Column > layoutInfo.Column
                        && item.Column < layoutInfo.Column + layoutInfo.ColumnSpan)) {
                        col.Column = col.Row = -1;
                    }
                } else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.ToEnd) {
                    // The span runs from this column through the highest column, and the cells it
                    // covers are removed. For example, with a highest index of 4 and the cell at
                    // 1, the span is 4, covering columns 1 to 4.
                    layoutInfo.ColumnSpan = columns - layoutInfo.Column + 1;
                    foreach (var col in result.Where(item => item.Row == layoutInfo.Row
                        && item.Column > layoutInfo.Column)) {
                        col.Column = col.Row = -1;
                    }
                } else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.First) {
                    // The span stops before a later cell in the row that has templates; "first"
                    // means first in list order. For example, a cell at 1 with that cell at 4 gets
                    // a span of 3. Covered cells are not removed, and with no such cell the span
                    // reaches the highest column.
                    var firstFilled = result.FirstOrDefault(item => item.Row == layoutInfo.Row
                        && item.Column > layoutInfo.Column
                        && item.CellDataTemplateList.Count > 0);
                    if (firstFilled == null)
                        layoutInfo.ColumnSpan = columns - layoutInfo.Column + 1;
                    else
                        layoutInfo.ColumnSpan = firstFilled.Column - layoutInfo.Column;
                }
                // Rows follow the same four rules as columns, applied within this cell's column.
                if (layoutInfo.RowSpanBehavior == SpanBehavior.None) {
                    layoutInfo.RowSpan = 0;
                } else if (layoutInfo.RowSpanBehavior == SpanBehavior.Fit) {
                    // Same as the column Fit case: covered cells in this column get Row and Column
                    // -1 so the grid never places them.
                    foreach (var row in result.Where(item => item.Column == layoutInfo.Column
                        && item.Row > layoutInfo.Row
                        && item.Row < layoutInfo.Row + layoutInfo.RowSpan)) {
                        row.Column = row.Row = -1;
                    }
                } else if (layoutInfo.RowSpanBehavior == SpanBehavior.ToEnd) {
                    layoutInfo.RowSpan = rows - layoutInfo.Row + 1;
                    foreach (var row in result.Where(item => item.Column == layoutInfo.Column
                        && item.Row > layoutInfo.Row)) {
                        row.Column = row.Row = -1;
                    }
                } else if (layoutInfo.RowSpanBehavior == SpanBehavior.First) {
                    var firstFilled = result.FirstOrDefault(item => item.Column == layoutInfo.Column
                        && item.Row > layoutInfo.Row
                        && item.CellDataTemplateList.Count > 0);
                    if (firstFilled == null)
                        layoutInfo.RowSpan = rows - layoutInfo.Row + 1;
                    else
                        layoutInfo.RowSpan =
                            firstFilled.Row - layoutInfo.Row;
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Names match ordinally, ignoring case, and the first match wins when names repeat. A
        /// missing name gives null. data must not be null, which is why callers pass an empty array
        /// instead.
        /// </summary>
        private object GetValue(IEnumerable<DataPair> data, string propertyName) {
            DataPair search = data.FirstOrDefault(item => string.Compare(item.Name, propertyName, StringComparison.OrdinalIgnoreCase) == 0);
            return search != null ? search.OutputValue : null;
        }
    }

    /// <summary>
    /// The result model: list positions in the definition lists are the row and column indexes, and
    /// each child carries its own Row, Column and spans.
    /// </summary>
    public class TableGrid {
        public List<GridLength> ColumnDefinitions = new List<GridLength>();
        public List<GridLength> RowDefinitions = new List<GridLength>();
        public List<TableCellView> Children = new List<TableCellView>();
    }

    /// <summary>
    /// The view for one grid slot: spans of 0 mean BuildTableCellView did not set them, and
    /// children holds the text and image elements in order.
    /// </summary>
    public class TableCellView {
        public double Width;
        public double Height;
        public double FontSize;
        public FontWeights FontWeight;
        public System.Drawing.FontStyle FontStyle;
        public Thickness BorderThickness {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor Background {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor BorderBrush {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor Foreground {
            get;
            set;
        }
        public Thickness Margin {
            get;
            set;
        }
        public string FontFamilyName {
            get;
            set;
        }
        public int Row {
            get;
            set;
        }
        public int Column {
            get;
            set;
        }
        public int RowSpan {
            get;
            set;
        }
        public int ColumnSpan {
            get;
            set;
        }
        public TemplateHorizontalAlignment HorizontalContentAlignment {
            get;
            set;
        }
        /// <summary>
        /// Elements are added only while the children list exists.
        /// </summary>
        public void AddChildren(object element) {
            if (children != null)
                children.Add(element);
        }
        /// <summary>
        /// The count is read straight from children; the table builder uses it to skip cells that
        /// produced nothing.
        /// </summary>
        public int ItemsCount { get { return children.Count; } }
        public List<object> children = new List<object>();
    }

    /// <summary>
    /// A styled text element inside a cell; Width and Height stay NaN unless the style supplies a
    /// value.
    /// </summary>
    public class TableCellTextElement {
        public double FontSize;
        public FontWeights FontWeight;
        public string FontStyle;
        public string FontFamilyName {
            get;
            set;
        }
        public string Text {
            get;
            set;
        }
        public TextAlignment TextAlignment {
            get;
            set;
        }
        public int TextMaxChars {
            get;
            set;
        }
        public TextWrapping TextWrapping {
            get;
            set;
        }
        public Thickness BorderThickness {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor Background {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor BorderBrush {
            get;
            set;
        }
        public NorbeTix.UI.Utilities.DesignerColor Foreground {
            get;
            set;
        }
        public Thickness Margin {
            get;
            set;
        }
        public int Row {
            get;
            set;
        }
        public int Column {
            get;
            set;
        }
        public int RowSpan {
            get;
            set;
        }
        public int ColumnSpan {
            get;
            set;
        }
        public TemplateHorizontalAlignment HorizontalContentAlignment {
            get;
            set;
        }
        public TemplateVerticalAlignment VerticalContentAlignment {
            get;
            set;
        }
        public string TextDecorations = string.Empty;
        public double Width = double.NaN;
        public double Height = double.NaN;
    }

    /// <summary>
    /// Passes a horizontal or vertical alignment value through unchanged. Any other value,
    /// including null, throws InvalidOperationException.
    /// </summary>
    public class TemplateAlignmentConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is TemplateHorizontalAlignment) {
                return (TemplateHorizontalAlignment)value;
            } else if (value is TemplateVerticalAlignment) {
                return (TemplateVerticalAlignment)value;
            } else
                throw new InvalidOperationException("Invalid value to convert.");
        }
    }
}
