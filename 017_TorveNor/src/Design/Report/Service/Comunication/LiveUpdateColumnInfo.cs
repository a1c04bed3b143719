/*
 * Data contract describing how a live-updating report column looks: background and foreground
 * colors for negative and for positive values, plus the display format applied to the value.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report.InlineFields;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report.Service.Comunication;

[DataContract]
public class LiveUpdateColumnInfo
{
    [DataMember]
    public DesignerColor NegativeValueBackgroundColor { get; set; }
    [DataMember]
    public DesignerColor NegativeValueForegroundColor { get; set; }
    [DataMember]
    public DesignerColor PositiveValueBackgroundColor { get; set; }
    [DataMember]
    public DesignerColor PositiveValueForegroundColor { get; set; }
    [DataMember]
    public LiveColumnDisplayFormat DisplayFormat { get; set; }
}
