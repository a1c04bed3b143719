/*
 * Groups rows by the raw value of FieldName, one tile per distinct string form. The DataRow
 * overload also runs the inherited image provider, while the DataPair overload returns the tile
 * without an image.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Data;

namespace TorveNor.Design.Report.Tiles
{
    public class ValueTileProvider : BaseTileProvider
    {
        public ValueTileProvider()
        {
            this.SortDescription = "Name";
        }

        public override TileData ProcessRow(DataRow row)
        {
            object dataValue = ReportHelper.GetDataRowValue(row, this.FieldName);
            TileData tileData = this.GetTileData(dataValue);
            this.tileImageProvider.ProcessTile(tileData);
            return tileData;
        }

        public override TileData ProcessRow(DataPair pair)
        {
            object val = null;

            if (pair != null && pair.Name.Equals(this.FieldName))
            {
                val = pair.OutputValue;
            }

            return this.GetTileData(val);
        }

        /// <summary>
        /// The tile is named with the value's ToString, and Data repeats that name. A null value
        /// gives NullTileName in both.
        /// </summary>
        private TileData GetTileData(object value)
        {
            TileData tileData = new TileData
            {
                Name = value != null ? value.ToString() : NullTileName
            };

            tileData.Data = tileData.Name;

            return tileData;
        }
    }
}
