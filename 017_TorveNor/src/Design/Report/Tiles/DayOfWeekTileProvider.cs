/*
 * Groups date values into one tile per weekday. Neither ProcessRow overload runs an image
 * provider, so these tiles carry no image.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Data;

namespace TorveNor.Design.Report.Tiles
{
    public class DayOfWeekTileProvider : BaseTileProvider
    {
        public DayOfWeekTileProvider()
        {
            this.SortDescription = "Day Of Week";
        }

        public override TileData ProcessRow(DataRow row)
        {
            object dataValue = ReportHelper.GetDataRowValue(row, this.FieldName);
            return this.GetTileData(dataValue);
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
        /// Only a boxed DateTime is accepted. A Monday value gives Name "Monday" and keeps the
        /// DayOfWeek enum in Data. Any other value is named NullTileName.
        /// </summary>
        private TileData GetTileData(object value)
        {
            TileData tileData = new TileData();

            if (value != null && typeof(DateTime?).IsAssignableFrom(value.GetType()))
            {
                DayOfWeek day = Convert.ToDateTime(value).DayOfWeek;
                tileData.Name = day.ToString();
                tileData.Data = day;
            }
            else
            {
                tileData.Name = NullTileName;
            }

            return tileData;
        }

    }
}
