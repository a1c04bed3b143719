using System.Runtime.Serialization;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// Paper size of a PDF export. Clients send and list it by member name.
    /// </summary>
    [DataContract]
    public enum PDFPageSize
    {
        [EnumMember]
        A3,
        [EnumMember]
        A4,
        [EnumMember]
        A5,
        [EnumMember]
        Letter,
        [EnumMember]
        Legal
    }
}
