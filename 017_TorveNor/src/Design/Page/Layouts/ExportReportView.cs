/*
 * Describes a report view placed in an export and lays data rows out through a cell template as a
 * grid. OutputCellsRow sizes the grid from the template, repeats the template rows once per data
 * row and asks OutputCellItem for each cell item. OutputCellItem reads row values through
 * GetFieldValue, which turns missing columns and DBNull into null, so one null path covers both.
 * All text goes out HTML-encoded inside ExportHtmlText.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A report view placed in an export, identified by report, folder and report context.
    /// </summary>
    [DataContract]
    public class ExportReportView : ExportElement
    {
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ExportReportViewType OutputType { get; set; }

        [DataMember]
        public bool UseSettings { get; set; }

        [DataMember]
        public bool UseSettingsForAnyFolder { get; set; }

        /// <summary>
        /// Lays the cell template out once for each data row, one under the other: each template
        /// cell keeps its place and spans, and shows its texts, field values and images in a
        /// vertical stack. Returns null without a template or rows.
        /// </summary>
        public static ExportLayoutGrid OutputCellsRow(TableTemplate template, DataRow[] rows)
        {
            if (template == null || rows == null || rows.Length == 0)
            {
                return null;
            }

            CellTemplate[] cells = (template.Cells ?? new CellTemplate[0]).Where(c => c != null).ToArray();
            // The grid is as tall as the configured rows or the lowest cell bottom, whichever is
            // larger, and spans below 1 count as 1. Example: two configured rows and a cell at Row
            // 2 with RowSpan 0 give max(2, 2 + 1) = 3 rows.
            int rowCount = Math.Max(template.ConfiguredRows?.Length ?? 0, cells.Select(c => c.Row + Math.Max(1, c.RowSpan)).DefaultIfEmpty(0).Max());
            // Columns are counted the same way, from ConfiguredColumns and each cell's Column plus
            // its span.
            int columnCount = Math.Max(template.ConfiguredColumns?.Length ?? 0, cells.Select(c => c.Column + Math.Max(1, c.ColumnSpan)).DefaultIfEmpty(0).Max());

            List<ExportLayoutGridRow> gridRows = new List<ExportLayoutGridRow>();
            // Each data row gets its own block of rowCount grid rows, so 3 template rows and 2
            // data rows make 6 grid rows. Row r of a block holds the template cells whose Row is
            // r, ordered by Column. A template row without cells becomes an empty grid row.
            foreach (DataRow row in rows)
            {
                for (int r = 0; r < rowCount; r++)
                {
                    gridRows.Add(new ExportLayoutGridRow
                    {
                        Cells = cells.Where(c => c.Row == r).OrderBy(c => c.Column).Select(c => new ExportLayoutGridCell
                        {
                            Content = new ExportLayoutStackVertical { Children = (c.Items ?? new CellDataTemplate[0]).Select(i => OutputCellItem(i, row)).Where(e => e != null).ToArray() },
                            RowSpan = Math.Max(1, c.RowSpan),
                            ColumnSpan = Math.Max(1, c.ColumnSpan),
                            PaddingLeft = template.PaddingLeft,
                            PaddingRight = template.PaddingRight,
                            PaddingTop = template.PaddingTop,
                            PaddingBottom = template.PaddingBottom
                        }).ToArray()
                    });
                }
            }

            // Columns carry no widths; the grid fixes only their count.
            return new ExportLayoutGrid
            {
                Rows = gridRows.ToArray(),
                Columns = Enumerable.Range(0, columnCount).Select(i => new ExportLayoutGridColumn()).ToArray()
            };
        }

        /// <summary>
        /// A text as written, a field as its formatted value from the row (its null string when the
        /// row holds no value) and an image as set or as the image bytes in its field; hidden and
        /// spacer items give nothing.
        /// </summary>
        private static ExportElement OutputCellItem(CellDataTemplate item, DataRow row)
        {
            // Hidden items and any item that is not text, field or image return null, and the
            // caller drops nulls from the cell's stack.
            if (item == null || item.IsHidden)
            {
                return null;
            }
            if (item is CellTextTemplate)
            {
                return new ExportHtmlText { HtmlText = WebUtility.HtmlEncode(((CellTextTemplate)item).Text ?? string.Empty) };
            }
            if (item is CellFieldTemplate)
            {
                CellFieldTemplate field = (CellFieldTemplate)item;
                object value = GetFieldValue(field.FieldName, row);
                if (value == null)
                {
                    return new ExportHtmlText { HtmlText = WebUtility.HtmlEncode(field.NullString ?? string.Empty) };
                }
                string text;
                // With no format, ToString is used. A format containing "{0", such as "{0:N2}", is
                // a composite format and goes to string.Format. Any other format, such as "N2", is
                // applied to IFormattable values under the current culture, and other values fall
                // back to ToString.
                if (string.IsNullOrEmpty(field.StringFormat))
                    text = value.ToString();
                else if (field.StringFormat.Contains("{0"))
                    text = string.Format(field.StringFormat, value);
                else
                    text = value is IFormattable ? ((IFormattable)value).ToString(field.StringFormat, null) : value.ToString();
                return new ExportHtmlText { HtmlText = WebUtility.HtmlEncode(text) };
            }
            if (item is CellImageTemplate)
            {
                CellImageTemplate image = (CellImageTemplate)item;
                // Image bytes from the field take precedence over the template's fixed Image, and
                // with neither the item yields nothing. DefaultWidth and DefaultHeight are
                // truncated to whole pixels, so 99.9 becomes 99.
                byte[] data = GetFieldValue(image.FieldName, row) as byte[];
                if (data != null)
                {
                    return new ExportImage { Image = new ImageInfo { ImageType = ImageInfoType.RawData, RawData = data }, PixelWidth = (int)image.DefaultWidth, PixelHeight = (int)image.DefaultHeight };
                }
                if (image.Image != null)
                {
                    return new ExportImage { Image = image.Image, PixelWidth = (int)image.DefaultWidth, PixelHeight = (int)image.DefaultHeight };
                }
            }
            return null;
        }

        private static object GetFieldValue(string fieldName, DataRow row)
        {
            // A blank name, a row without a table or an unknown column returns null instead of
            // letting the indexer throw.
            if (string.IsNullOrEmpty(fieldName) || row == null || row.Table == null || !row.Table.Columns.Contains(fieldName))
            {
                return null;
            }
            object value = row[fieldName];
            // DBNull becomes null, so empty database values show the field's NullString.
            return value == DBNull.Value ? null : value;
        }
    }
}
