using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A value filled in when a page template is printed, such as the page name or number.
    /// </summary>
    [DataContract]
    public class ExportTemplateData : ExportElement
    {
        [DataMember]
        public PrintPageTemplateDataType ExportData { get; set; }
    }
}
