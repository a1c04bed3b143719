using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// One column of an export grid and the width asked for it.
    /// </summary>
    [DataContract]
    public class ExportLayoutGridColumn
    {
        [DataMember]
        public ExportDimension RequestedWidth { get; set; }
    }
}
