/*
 * Data contract enums for export layout: dimension units, page template data fields, text
 * alignment and direction, and report view kinds, with each member marked EnumMember so
 * DataContractSerializer accepts it.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.Page;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public enum ExportDimensionType
    {
        /// <summary>
        /// With no explicit values, members are numbered from zero in order, so inserting one
        /// shifts the numeric values of later members but not their serialized names.
        /// </summary>
        [EnumMember]
        Pixels,
        [EnumMember]
        Points,
        [EnumMember]
        Percent,
        [EnumMember]
        Auto
    }

    [DataContract]
    public enum PrintPageTemplateDataType
    {        
        /// <summary>
        /// Description gives each template field a readable label through System.ComponentModel;
        /// the serialized form is still the member name.
        /// </summary>
        [EnumMember]
        [Description("Current Page Name")]
        PageName,
        [EnumMember]
        [Description("Current Folder Name")]
        FolderName,
        [EnumMember]
        [Description("Current Folder Path")]
        FolderPath,
        [EnumMember]
        [Description("Current User Email")]
        CurrentUserEmail,
        [EnumMember]
        [Description("Page Number")]
        PageNumber
    }

    [DataContract]
    public enum ExportTextAlignment
    {
        [EnumMember]
        Near,
        [EnumMember]
        Middle,
        [EnumMember]
        Far
    }

    [DataContract]
    public enum ExportTextDirection
    {
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical,
        [EnumMember]
        ReverseVertical
    }

    [DataContract]
    public enum ExportReportViewType
    {
        [EnumMember]
        Grid,
        [EnumMember]
        Blurb,
        [EnumMember]
        Text,
        [EnumMember]
        Cells,
        [EnumMember]
        Calendar
    }
}
