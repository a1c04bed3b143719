using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Font of an export text: family name, size in points and style flags.
    /// </summary>
    [DataContract]
    public class ExportFont
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Size { get; set; }

        [DataMember]
        public bool Bold { get; set; }

        [DataMember]
        public bool Italic { get; set; }

        [DataMember]
        public bool Underline { get; set; }
    }
}
