/*
 * Turns a data row or a data pair into TileData for its field, picks the rows that belong to a
 * named tile, and returns the image provider for its tiles.
 */
using System.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Tiles
{
    public interface ITileProvider
    {
        string FieldName { get; set; }

        string SortDescription { get; set; }

        TileData ProcessRow(DataRow row);

        TileData ProcessRow(DataPair pair);

        DataRow[] RowsInTile(string tileName, DataRow[] rows);

        ITileImageProvider GetTileProvider();
    }
}
