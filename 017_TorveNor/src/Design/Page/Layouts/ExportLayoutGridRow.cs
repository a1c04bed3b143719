using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// One row of an export grid: its cells and the height asked for it (null when not set).
    /// </summary>
    [DataContract]
    public class ExportLayoutGridRow
    {
        [DataMember]
        public ExportLayoutGridCell[] Cells { get; set; }

        [DataMember]
        public ExportDimension RequestedHeight { get; set; }
    }
}
