/*
 * Lists text directions for export: horizontal, vertical, or reversed vertical, each serialized by
 * name.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public enum ExportTextDirection
    {
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical,
        [EnumMember]
        ReverseVertical,
    }
    
}
