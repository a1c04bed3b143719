using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    /// <summary>
    /// Tile content shown by a tile label: its text with the font, colour and alignment to show it
    /// in. The defaults match TextSettings: 28, solid black, Arial, centered both ways.
    /// </summary>
    [DataContract]
    [Writable]
    public class TileLabel : AbstractTileReturn
    {
        [DataMember, WritableValue]
        public string Text { get; set; }
        private int fontSize = 28;
        [DataMember, WritableValue]
        public int FontSize { get => fontSize; set => fontSize = value; }
        private string fontFamily = "Arial";
        [DataMember, WritableValue]
        public string FontFamily { get => fontFamily; set => fontFamily = value; }
        private DesignerColor fontColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
        [DataMember, WritableValue]
        public DesignerColor FontColor { get => fontColor; set => fontColor = value; }
        private TileVerticalAlign verticalAlign = TileVerticalAlign.Center;
        [DataMember, WritableValue]
        public TileVerticalAlign VerticalAlign { get => verticalAlign; set => verticalAlign = value; }
        private TileHorizontalAlign horizontalAlign = TileHorizontalAlign.Center;
        [DataMember, WritableValue]
        public TileHorizontalAlign HorizontalAlign { get => horizontalAlign; set => horizontalAlign = value; }
    }
}
