using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Elements laid out one after the other.
    /// </summary>
    [DataContract]
    public class ExportLayoutStack : ExportLayout
    {
        [DataMember]
        public ExportElement[] Children { get; set; }
    }
}
