/*
 * Lists units for export dimensions: pixels, points, percent, or automatic sizing. Each is
 * serialized by member name.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;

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
        Auto
    }
}
