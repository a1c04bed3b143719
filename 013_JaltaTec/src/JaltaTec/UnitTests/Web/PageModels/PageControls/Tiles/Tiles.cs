/*
 * Enumerations naming the tile parts a style can target and the kinds of tile a page can hold.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public enum StyleFor { TileContainer, LinePart, LineContent, Icon }

    public enum TileType
    {
        NormalTile, TileCounter, TileDoubleList, TileFlowStepReturn, TileHTMLText,
        TileLabel, TileLineReturn, TileList, TileMetricRange, TileMetricSLA,
        TileShapeReturn, TileStepReturn
    }
}
