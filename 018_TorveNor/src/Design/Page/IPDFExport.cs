/*
 * Lets an element supply PDF settings, and defines page orientation as a data contract enum.
 */
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Page
{
    public interface IPDFExport
    {
        PDFSettings GetSettings();
    }

    [DataContract]
    public enum PDFPageOrientation
    {
        [EnumMember]
        Landscape,
        [EnumMember]
        Portrait
    }
}
