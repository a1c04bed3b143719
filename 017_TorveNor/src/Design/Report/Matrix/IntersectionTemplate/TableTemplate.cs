/*
 * Describes a table layout as a data-contract object: cells addressed by row and column, each
 * holding an ordered list of content items (text, field, image or spacer), plus per-row and
 * per-column slot settings, padding and default styles. Static helpers build a default template,
 * make a deep copy and list the data fields the items reference, while the instance methods edit
 * the grid. Edits that add or remove entries build a new array with LINQ Union or Except instead
 * of changing the array in place, and those set operations also drop duplicates. Cell lookup only
 * matches cells whose Items array is not null, which shapes how creation and moves behave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
    [DataContract]
    public class TableTemplate
    {
        [DataMember]
        public CellTemplate[] Cells { get; set; }

        [DataMember]
        public TableSlotInfo[] ConfiguredRows { get; set; }

        [DataMember]
        public TableSlotInfo[] ConfiguredColumns { get; set; }

        [DataMember]
        public int PaddingLeft { get; set; }

        [DataMember]
        public int PaddingRight { get; set; }

        [DataMember]
        public int PaddingTop { get; set; }

        [DataMember]
        public int PaddingBottom { get; set; }

        [DataMember]
        public TableTemplateStyle Style { get; set; }

        [DataMember]
        public CellTemplateStyle CellDefaultStyle { get; set; }
        [DataMember]
        public CellTemplateStyle TextDefaultStyle { get; set; }
        [DataMember]
        public CellTemplateStyle FieldDefaultStyle { get; set; }
        [DataMember]
        public CellTemplateStyle ImageDefaultStyle { get; set; }



        /// <summary>
        /// Builds fresh objects on each access. Each DefaultCellStyle read creates a new style, so
        /// the four default styles are separate instances and editing one leaves the others alone.
        /// Top and bottom padding stay 0.
        /// </summary>
        public static TableTemplate Default
        {
            get
            {
                var result = new TableTemplate();
                result.PaddingLeft = 5;
                result.PaddingRight = 5;
                result.Style = DefaultTableStyle;
                result.CellDefaultStyle = DefaultCellStyle;
                result.TextDefaultStyle = DefaultCellStyle;
                result.FieldDefaultStyle = DefaultCellStyle;
                result.ImageDefaultStyle = DefaultCellStyle;
                return result;
            }
        }

        /// <summary>
        /// Collects the distinct, non-blank field names used by field and image items across all
        /// cells; text and spacer items add nothing. A null template or null arrays give an empty
        /// result, and the order comes from the HashSet rather than from the cells.
        /// </summary>
        internal static string[] GetDataFields(TableTemplate template)
        {
            if (template == null) return new string[0];
            HashSet<string> result = new HashSet<string>();
            foreach (var cell in template.Cells ?? new CellTemplate[0])
            {
                foreach (var dataCell in cell.Items ?? new CellDataTemplate[0])
                {
                    string dataCellName = null;
                    if (dataCell is CellFieldTemplate)
                    {
                        dataCellName = ((CellFieldTemplate)dataCell).FieldName;
                    }
                    else if(dataCell is CellImageTemplate)
                    {
                        dataCellName = ((CellImageTemplate)dataCell).FieldName;
                    }
                    if(!string.IsNullOrWhiteSpace(dataCellName))
                    {
                        result.Add(dataCellName);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Makes a deep copy by writing the template with DataContractSerializer into memory and
        /// reading it back, so only DataMember state is carried over. A null template gives null.
        /// </summary>
        internal static TableTemplate CloneTemplate(TableTemplate template)
        {
            TableTemplate result = null;
            if (template != null)
            {
                var dcs = new System.Runtime.Serialization.DataContractSerializer(typeof(TableTemplate));

                using (MemoryStream ms = new MemoryStream())
                {
                    dcs.WriteObject(ms, template);
                    // The stream must be rewound, because after writing it sits at its end and
                    // reading from there would find nothing.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    result = dcs.ReadObject(ms) as TableTemplate;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the slot settings for a row or column index. When createIfMissing is set, it
        /// appends a new slot that has only Index filled in. IsRowSlot is written on every slot
        /// returned, so it matches the collection the slot came from.
        /// </summary>
        internal TableSlotInfo GetTableSlotInfo(int index, bool isRow, bool createIfMissing)
        {
            TableSlotInfo[] collectionToSearch = isRow ? this.ConfiguredRows ?? new TableSlotInfo[0] : this.ConfiguredColumns ?? new TableSlotInfo[0];

            TableSlotInfo result = (collectionToSearch ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == index);
            if (result == null && createIfMissing)
            {
                result = new TableSlotInfo() { Index = index };
                if (isRow)
                {
                    this.ConfiguredRows = collectionToSearch.Union(new TableSlotInfo[] { result }).ToArray();
                }
                else
                {
                    this.ConfiguredColumns = collectionToSearch.Union(new TableSlotInfo[] { result }).ToArray();
                }
            }
            if (result != null) result.IsRowSlot = isRow;
            return result;
        }

        /// <summary>
        /// Returns the cell at (row, column), ignoring cells whose Items is null. A created cell
        /// gets a fresh default style but null Items, so a later lookup will not find it until its
        /// Items is set.
        /// </summary>
        internal CellTemplate GetTableCellTemplate(int row, int column, bool createIfMissing)
        {
            CellTemplate result = null;
            result = (this.Cells ?? new CellTemplate[0]).FirstOrDefault(item => item.Row == row && item.Column == column && item.Items != null);
            if (result == null && createIfMissing)
            {
                result = new CellTemplate() { Row = row, Column = column, Style = DefaultCellStyle };
                this.Cells = (this.Cells ?? new CellTemplate[0]).Union(new CellTemplate[] { result }).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Returns null when there is no cell or the index is out of range, because
        /// ElementAtOrDefault is used.
        /// </summary>
        internal CellDataTemplate GetTableCellDataTemplate(int row, int column, int index)
        {
            CellDataTemplate result = null;
            var cellTemplate = GetTableCellTemplate(row, column, false);
            if (cellTemplate != null)
            {
                result = (cellTemplate.Items ?? new CellDataTemplate[0]).ElementAtOrDefault(index);
            }
            return result;
        }

        /// <summary>
        /// Each Add method makes an item of its kind with a fresh default style, appends it to the
        /// cell (creating the cell if needed) and returns it for further editing. Images start at
        /// 64 by 64.
        /// </summary>
        internal CellDataTemplate AddTextCellTemplate(int row, int column)
        {
            CellDataTemplate dataTemplate = new CellTextTemplate() { Style = TableTemplate.DefaultCellStyle };
            AddCellDataTemplate(row, column, dataTemplate);
            return dataTemplate;
        }

        internal CellDataTemplate AddFieldCellTemplate(int row, int column)
        {
            CellDataTemplate dataTemplate = new CellFieldTemplate() { Style = TableTemplate.DefaultCellStyle };
            AddCellDataTemplate(row, column, dataTemplate);
            return dataTemplate;
        }

        internal CellDataTemplate AddImageCellTemplate(int row, int column)
        {
            CellDataTemplate dataTemplate = new CellImageTemplate() { Style = TableTemplate.DefaultCellStyle, DefaultWidth = 64, DefaultHeight = 64 };
            AddCellDataTemplate(row, column, dataTemplate);
            return dataTemplate;
        }

        internal CellDataTemplate AddSpacerCellTemplate(int row, int column)
        {
            CellDataTemplate dataTemplate = new CellSpacerTemplate() { Style = TableTemplate.DefaultCellStyle };
            AddCellDataTemplate(row, column, dataTemplate);
            return dataTemplate;
        }

        /// <summary>
        /// Union keeps the existing order and appends the new item at the end; a null Items array
        /// counts as empty.
        /// </summary>
        private void AddCellDataTemplate(int row, int column, CellDataTemplate dataTemplate)
        {
            var cellTemplate = GetTableCellTemplate(row, column, true);
            cellTemplate.Items = (cellTemplate.Items ?? new CellDataTemplate[0]).Union(new CellDataTemplate[] { dataTemplate }).ToArray();
        }

        /// <summary>
        /// Opens a gap at atIndex by shifting every cell and configured slot at or after it by one;
        /// with atIndex 2, row 2 becomes 3 and row 5 becomes 6 while row 1 stays. Nothing is
        /// created at atIndex. The affected objects are gathered with ToArray first, so the shift
        /// does not change which ones are selected.
        /// </summary>
        internal void InsertSlot(int atIndex, bool forRow)
        {
            CellTemplate[] cellTemplatesToUpdate = new CellTemplate[0];
            TableSlotInfo[] slotsToUpdate = new TableSlotInfo[0];
            if (forRow)
            {
                cellTemplatesToUpdate = (this.Cells ?? new CellTemplate[0]).Where(item => item.Row >= atIndex).ToArray();
                slotsToUpdate = (this.ConfiguredRows ?? new TableSlotInfo[0]).Where(item => item.Index >= atIndex).ToArray();
            }
            else
            {
                cellTemplatesToUpdate = (this.Cells ?? new CellTemplate[0]).Where(item => item.Column >= atIndex).ToArray();
                slotsToUpdate = (this.ConfiguredColumns ?? new TableSlotInfo[0]).Where(item => item.Index >= atIndex).ToArray();
            }
            foreach (CellTemplate templateToUpdate in cellTemplatesToUpdate)
            {
                if (forRow)
                {
                    templateToUpdate.Row++;
                }
                else
                {
                    templateToUpdate.Column++;
                }
            }
            foreach (TableSlotInfo slotToUpdate in slotsToUpdate)
            {
                slotToUpdate.Index++;
            }
        }

        /// <summary>
        /// Swaps the positions of two cells. If no cell is found at the source, nothing happens. If
        /// the destination is empty, a cell with no items is created there and moved to the source
        /// position.
        /// </summary>
        internal void MoveCellTemplate(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            if (fromRow == toRow && fromColumn == toColumn) return;
            var candidateCellTemplate = GetTableCellTemplate(fromRow, fromColumn, false);
            if (candidateCellTemplate == null) return;
            var toTemplate = GetTableCellTemplate(toRow, toColumn, true);
            candidateCellTemplate.Row = toRow;
            candidateCellTemplate.Column = toColumn;
            toTemplate.Row = fromRow;
            toTemplate.Column = fromColumn;
        }

        /// <summary>
        /// Reorders one item within a cell; [a, b, c] with fromIndex 0 and toIndex 2 gives [b, c,
        /// a]. Only toIndex is range-checked, so fromIndex must be a valid index into Items.
        /// Whenever the cell has items the array is replaced, even if nothing moved.
        /// </summary>
        internal void ChangeCellDataTemplateIndex(int row, int column, int fromIndex, int toIndex)
        {
            var candidateCellTemplate = GetTableCellTemplate(row, column, false);
            if (candidateCellTemplate != null)
            {
                List<CellDataTemplate> list = new List<CellDataTemplate>(candidateCellTemplate.Items ?? new CellDataTemplate[0]);
                if (toIndex > -1 && toIndex < list.Count)
                {
                    var templateToMove = candidateCellTemplate.Items[fromIndex];
                    list.RemoveAt(fromIndex);
                    list.Insert(toIndex, templateToMove);
                }
                if (list.Count > 0) candidateCellTemplate.Items = list.ToArray();
            }
        }

        /// <summary>
        /// Moves one item to the end of another cell's list, creating that cell if needed; an
        /// invalid fromIndex does nothing. Both item arrays are read before either is written, so
        /// when source and destination are the same cell, the second assignment puts back the
        /// original contents.
        /// </summary>
        internal void MoveCellDataTemplate(int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            var candidateCellTemplate = GetTableCellTemplate(fromRow, fromColumn, false);
            if (candidateCellTemplate != null)
            {
                var candidateDataTemplate = (candidateCellTemplate.Items ?? new CellDataTemplate[0]).ElementAtOrDefault(fromIndex);
                if (candidateDataTemplate != null)
                {
                    var toCellTemplate = GetTableCellTemplate(toRow, toColumn, true);
                    var fromCellTemplateItems = candidateCellTemplate.Items ?? new CellDataTemplate[0];
                    var toCellTemplateItems = toCellTemplate.Items ?? new CellDataTemplate[0];
                    candidateCellTemplate.Items = fromCellTemplateItems.Except(new CellDataTemplate[] { candidateDataTemplate }).ToArray();
                    toCellTemplate.Items = toCellTemplateItems.Union(new CellDataTemplate[] { candidateDataTemplate }).ToArray();
                }
            }
        }

        /// <summary>
        /// Removes the item at index. A missing cell or an out-of-range index leaves the cell
        /// unchanged. Except also removes duplicates, so any other entry equal to the removed one
        /// under the default comparer goes too.
        /// </summary>
        internal void DeleteCelDataTemplate(int row, int column, int index)
        {
            CellTemplate candidateCellTemplate = GetTableCellTemplate(row, column, false);
            if (candidateCellTemplate != null)
            {
                var candidateDataTemplate = candidateCellTemplate.Items == null ? null : candidateCellTemplate.Items.ElementAtOrDefault(index);
                if (candidateDataTemplate != null)
                {
                    var items = candidateCellTemplate.Items ?? new CellDataTemplate[0];
                    candidateCellTemplate.Items = items.Except(new CellDataTemplate[] { candidateDataTemplate }).ToArray();
                }
            }
        }

        /// <summary>
        /// Gives a new instance on each read: a black border of thickness 1 on all four sides and a
        /// bottom margin of 5.
        /// </summary>
        private static TableTemplateStyle DefaultTableStyle
        {
            get
            {
                TableTemplateStyle result = new TableTemplateStyle();
                result.MarginBottom = 5;
                result.Border = new DesignerColor() { ColorName = "Black" };
                result.BorderThickness = 1;
                result.HasLeftBorder = true;
                result.HasTopBorder = true;
                result.HasRightBorder = true;
                result.HasBottomBorder = true;
                return result;
            }
        }

        /// <summary>
        /// Gives a new instance on each read, with its own LabelAttributes, so a caller may change
        /// the result freely. New cells and every added item start from this style.
        /// </summary>
        internal static CellTemplateStyle DefaultCellStyle
        {
            get
            {
                CellTemplateStyle result = new CellTemplateStyle();
                result.TextAttributes = new LabelAttributes();
                result.HorizontalAlignment = DefaultHorizontalAlignment;
                result.VerticalAlignment = DefaultVerticalAlignment;
                result.Border = new DesignerColor() { ColorName = "Black" };
                result.HasLeftBorder = true;
                result.HasTopBorder = true;
                result.HasRightBorder = true;
                result.HasBottomBorder = true;
                result.BorderThickness = 1;
                return result;
            }
        }
        /// <summary>
        /// Top and left alignment, read by DefaultCellStyle.
        /// </summary>
        internal static TemplateVerticalAlignment DefaultVerticalAlignment
        {
            get{return TemplateVerticalAlignment.Top;}
        }
        internal static TemplateHorizontalAlignment DefaultHorizontalAlignment
        {
            get{return TemplateHorizontalAlignment.Left;}
        }
        /// <summary>
        /// Further layout defaults: automatic length and no text wrapping.
        /// </summary>
        internal static LengthType DefaultLengthType
        {
            get{return LengthType.Auto;}
        }
        internal static TextWrapping DefaultTextWrapping
        {
            get{return TextWrapping.NoWrap;}
        }

    }
}
