/*
 * Enums that name output targets. PrintContextType and PDFPageOrientation carry DataContract and
 * EnumMember, so serialization writes them by name. ProcessOutputType and ReportExportFormat are
 * plain enums without those attributes.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Page
{
    [DataContract]
    public enum PrintContextType
    {
        [EnumMember]
        Excel,
        [EnumMember]
        PDF,
        [EnumMember]
        Html,
        [EnumMember]
        CSV
    }

    [DataContract]
    public enum PDFPageOrientation
    {
        [EnumMember]
        Landscape,
        [EnumMember]
        Portrait
    }

    public enum ProcessOutputType
    {
        Excel,
        Pdf,
        Xml,
        Json,
        Raw
    }

    public enum ReportExportFormat
    {
        Excel,
        Pdf
    }
}
