/*
 * Serializable border and background settings for a designer shape. The parameterless constructor
 * supplies default colours and a border width of 1, and colours given as strings are wrapped with
 * DesignerColor.Solid before reaching the main constructor.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class StandardShapeSettings
    {
        public StandardShapeSettings() : this("#33B5E5", 1, "#F5FCFF") { }

        public StandardShapeSettings(DesignerColor borderColor, int borderWidth, DesignerColor backgroundColor)
        {
            BorderColor = borderColor;
            BorderWidth = borderWidth;
            BackgroundColor = backgroundColor;
        }

        public StandardShapeSettings(string borderColor, int borderWidth, string backgroundColor) : this(DesignerColor.Solid(borderColor), borderWidth, DesignerColor.Solid(backgroundColor)) { }

        [DataMember]
        public virtual DesignerColor BorderColor { get; set; }
        [DataMember]
        public virtual int BorderWidth { get; set; }
        [DataMember]
        public virtual DesignerColor BackgroundColor { get; set; }
    }
}
