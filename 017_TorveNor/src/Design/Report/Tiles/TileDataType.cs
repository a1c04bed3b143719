/*
 * Tile kinds: value tiles or date-age tiles.
 */
namespace TorveNor.Design.Report.Tiles
{
    public enum TileDataType
    {
        ValueTile,
        DateAgeTile
    }
}
