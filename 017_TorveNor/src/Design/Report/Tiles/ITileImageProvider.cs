/*
 * Processes one TileData; ITileProvider.GetTileProvider returns an object of this type.
 */
namespace TorveNor.Design.Report.Tiles
{
    public interface ITileImageProvider
    {
        void ProcessTile(TileData tileData);
    }
}
