using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// A report column as sent to the client. Made from a ReportColumn it copies the column's
    /// settings and keeps the column, which the designer can then edit; made empty it describes a
    /// column of data that has no definition behind it.
    /// </summary>
    [DataContract]
    public class ReportColumnInfo
    {
        public ReportColumnInfo()
        {
            this.IsVisible = true;
            this.IncludeInPrint = true;
        }

        public ReportColumnInfo(ReportColumn column)
        {
            this.ReportColumn = column;
            this.Id = column.Id;
            this.Title = column.Title;
            this.FieldName = column.FieldData?.Name;
            this.TableName = column.FieldData?.TableName;
            System.Type type = column.InlineField != null ? column.InlineField.DataType : column.FieldData?.DataType;
            this.FullTypeName = type?.FullName;
            this.InlineField = column.InlineField;
            this.SortingOrder = column.SortingOrder;
            this.FilterText = column.FilterText;
            this.Width = column.Width;
            this.IsResponsive = column.IsResponsive;
            this.IsVisible = column.Visible;
            this.AllowSort = column.CanSort;
            this.AllowGroup = column.CanGroup;
            this.AllowFilter = column.CanFilter;
            this.Alignment = column.Alignment;
            this.Wrapping = column.Wrapping;
            this.OverrideFont = column.OverrideFont;
            this.FontAttributes = column.FontAttributes;
            this.CssClassName = column.CssClassName;
            this.IsLink = column.IsLink;
            this.IsDefaultActionLink = column.IsDefaultActionLink;
            this.IncludeInPrint = column.IncludeInPrint;
            this.NumberFormat = column.NumericFormat;
            this.FormatOptions = column.FormatOptions;
            this.SendDataAsFilterChangeSource = column.SendDataAsFilterChangeSource;
            this.FilterChangeSourceName = column.FilterChangeSourceName;
            this.CanEditSourceObject = true;
        }

        /// <summary>
        /// The definition column this info was made from; it stays on the server.
        /// </summary>
        [IgnoreDataMember]
        public ReportColumn ReportColumn { get; private set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string FullTypeName { get; set; }

        [DataMember]
        public InlineField InlineField { get; set; }

        [DataMember]
        public string ObjectContextID { get; set; }

        [DataMember]
        public bool CanEditSourceObject { get; set; }

        [DataMember]
        public SortOrder SortingOrder { get; set; }

        [DataMember]
        public string FilterText { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public bool IsResponsive { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool AllowSort { get; set; }

        [DataMember]
        public bool AllowGroup { get; set; }

        [DataMember]
        public bool AllowFilter { get; set; }

        [DataMember]
        public TextAlignment Alignment { get; set; }

        [DataMember]
        public TextWrapping Wrapping { get; set; }

        [DataMember]
        public bool AllowLineBreaks { get; set; }

        /// <summary>
        /// The column's values are rich text (HTML) and are shown as such rather than as plain text.
        /// </summary>
        [DataMember]
        public bool IsRichText { get; set; }

        [DataMember]
        public bool OverrideFont { get; set; }

        [DataMember]
        public LabelAttributes FontAttributes { get; set; }

        [DataMember]
        public string CssClassName { get; set; }

        [DataMember]
        public bool IsLink { get; set; }

        [DataMember]
        public bool IsDefaultActionLink { get; set; }

        [DataMember]
        public bool IncludeInPrint { get; set; }

        [DataMember]
        public NumberFormat NumberFormat { get; set; }

        [DataMember]
        public NumberFormatOptions FormatOptions { get; set; }

        [DataMember]
        public string StringFormat { get; set; }

        [DataMember]
        public int Decimals { get; set; }

        [DataMember]
        public bool UseNumberGroupSeparator { get; set; }

        [DataMember]
        public string NumberGroupSeparator { get; set; }

        [DataMember]
        public TorveNor.Utilities.Data.DateTimeFormat DateTimeFormat { get; set; }

        [DataMember]
        public bool SendDataAsFilterChangeSource { get; set; }

        [DataMember]
        public string FilterChangeSourceName { get; set; }

        /// <summary>
        /// The column stays fixed at the left while the grid scrolls sideways.
        /// </summary>
        [DataMember]
        public bool Locked { get; set; }

        [DataMember]
        public DesignerColor Backgroundcolor { get; set; }

        [DataMember]
        public string LabelLinkURL { get; set; }

        /// <summary>
        /// Data the grid client keeps with the column and sends back with it.
        /// </summary>
        [DataMember]
        public string ExtraData { get; set; }

        /// <summary>
        /// A further sort the client applies within this column's sort.
        /// </summary>
        [DataMember]
        public string AdditionalSorting { get; set; }

        /// <summary>
        /// The runtime filter values the user picked on this column.
        /// </summary>
        [DataMember]
        public RuntimeFilterInfo[] RuntimeFiltersValues { get; set; }
    }
}
