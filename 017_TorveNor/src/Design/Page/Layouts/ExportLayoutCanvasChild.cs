using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// An element of an export canvas and its position from the canvas's top left corner.
    /// </summary>
    [DataContract]
    public class ExportLayoutCanvasChild
    {
        [DataMember]
        public ExportElement Content { get; set; }

        [DataMember]
        public int Left { get; set; }

        [DataMember]
        public int Top { get; set; }
    }
}
