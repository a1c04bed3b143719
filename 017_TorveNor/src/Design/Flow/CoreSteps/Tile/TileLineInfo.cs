/*
 * Describes one line of a tile: its text with font, alignment and text behaviour, plus an optional
 * icon and icon size. Every property is a data contract member and a writable value, grouped in
 * the "Tile Line Info" category in order 1 to 6. ToString supplies the label shown for the line.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Flow.CoreSteps.Tile
{
    [DataContract]
    [Writable]
    public class TileLineInfo
    {
        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Tile Line Info" })]
        public string Text { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(2, "Text Font", new string[] { "Tile Line Info" })]
        public LabelAttributes TextFont { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(3, "Text Alignment", new string[] { "Tile Line Info" })]
        public HorizontalAlignment TextAlignment { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(4, "Text Behaviour", new string[] { "Tile Line Info" })]
        public TileTextBehaviour TextBehaviour { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(5, "Icon", new string[] { "Tile Line Info" })]
        public ImageInfo IconInfo { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(6, "Icon Size", new string[] { "Tile Line Info" })]
        public UISize IconSize { get; set; }

        public override string ToString()
        {
            // Prefers the text, then the icon's image name, then "Line Info"; for example, empty
            // text and an icon named "star" give "star".
            if (!string.IsNullOrEmpty(this.Text))
                return this.Text;
            else if (this.IconInfo != null && !string.IsNullOrEmpty(this.IconInfo.ImageName))
                return this.IconInfo.ImageName;
            else
                return "Line Info";
        }
    }
}
