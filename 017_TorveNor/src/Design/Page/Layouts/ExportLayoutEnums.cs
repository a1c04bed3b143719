/*
 * Serializable enums for export layout settings: dimension units, report view kinds, text
 * alignment and direction, and the data fields a print page template can insert. Every member
 * carries EnumMember, so data contract serialization writes each value by its member name. Adding
 * a member without EnumMember would leave that value unserializable.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public enum ExportDimensionType
    {
        [EnumMember]
        Pixels,
        [EnumMember]
        Points,
        [EnumMember]
        Percent,
        [EnumMember]
        Auto,
        [EnumMember]
        Fixed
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
        Calendar,
        [EnumMember]
        Layout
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
    public enum PrintPageTemplateDataType
    {
        /// <summary>
        /// The Description text is a readable label kept apart from the member name, which is what
        /// serialization writes, so labels can change without changing stored values.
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
        PageNumber,
        [EnumMember]
        [Description("As Of")]
        AsOf
    }
}
