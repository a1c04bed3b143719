using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// The colours, font, css class and image a colour rule gives to a report row or cell.
    /// </summary>
    [DataContract]
    public class ReportColors
    {
        [DataMember]
        public DesignerColor Foreground { get; set; }

        [DataMember]
        public DesignerColor Background { get; set; }

        [DataMember]
        public DesignerColor SelectedForeground { get; set; }

        [DataMember]
        public DesignerColor SelectedBackground { get; set; }

        [DataMember]
        public ImageInfo ImageInfo { get; set; }

        [DataMember]
        public bool OverrideFont { get; set; }

        [DataMember]
        public LabelAttributes FontAttributes { get; set; }

        [DataMember]
        public string CssClassName { get; set; }
    }
}
