/*
 * Lists report view kinds for export, from grid and text to cells and calendar, each serialized by
 * name.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Page.Layouts
{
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
    }
}
