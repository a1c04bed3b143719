using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Plain text with its font, colour and alignment.
    /// </summary>
    [DataContract]
    public class ExportText : ExportElement
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public ExportFont Font { get; set; }

        [DataMember]
        public ExportColor FontColor { get; set; }

        [DataMember]
        public ExportTextAlignment HorizontalAlignment { get; set; }

        [DataMember]
        public ExportTextAlignment VerticalAlignment { get; set; }
    }
}
