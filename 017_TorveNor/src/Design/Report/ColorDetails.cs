using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// The colours a report colour flow returns for a row or cell: background and text colour,
    /// normal and selected, and optionally a font and a css class.
    /// </summary>
    [Writable]
    [DataContract]
    public class ColorDetails
    {
        [WritableValue]
        [DataMember]
        public DesignerColor BackgroundColor { get; set; }

        [WritableValue]
        [DataMember]
        public DesignerColor ForegroundColor { get; set; }

        [WritableValue]
        [DataMember]
        public DesignerColor SelectedBackgroundColor { get; set; }

        [WritableValue]
        [DataMember]
        public DesignerColor SelectedForegroundColor { get; set; }

        [WritableValue]
        [DataMember]
        public bool OverrideFont { get; set; }

        [WritableValue]
        [DataMember]
        public LabelAttributes FontAttributes { get; set; }

        [WritableValue]
        [DataMember]
        public string CssClassName { get; set; }
    }
}
