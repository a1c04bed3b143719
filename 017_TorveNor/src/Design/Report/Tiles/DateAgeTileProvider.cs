/*
 * Groups date values into relative-age buckets, from "Today" through "N Years", for tile reports.
 * Both ProcessRow overloads pull the value for FieldName and pass it to GetTileData. Only the
 * DataRow path then runs the result through the inherited tileImageProvider, which is the
 * DateAgeTileImageProvider that GetTileProvider returns.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Data;

namespace TorveNor.Design.Report.Tiles
{
    public class DateAgeTileProvider : BaseTileProvider
    {
        public DateAgeTileProvider()
        {
            this.SortDescription = "Age";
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

            // A pair for any other field yields a null value, so it becomes a NullTileName tile.
            if (pair != null && pair.Name.Equals(this.FieldName))
            {
                val = pair.OutputValue;
            }

            return this.GetTileData(val);
        }

        public override ITileImageProvider GetTileProvider()
        {
            return new DateAgeTileImageProvider();
        }

        /// <summary>
        /// The buckets are tested from newest to oldest, and the first window containing the date
        /// wins. Traced examples: 1.5 days old gives "Yesterday"; 3 days old gives "3 Days"; 20
        /// days old gives 20/7 = "2 Weeks"; 100 days old gives 100/30 = "3 Months"; 800 days old
        /// gives 800/365 = "2 Years".
        /// </summary>
        private TileData GetTileData(object value)
        {
            DateAgeTileData tileData = new DateAgeTileData();

            // Only a boxed DateTime passes this check. Strings, DBNull and null fall through to
            // NullTileName.
            if (value != null && typeof(DateTime?).IsAssignableFrom(value.GetType()))
            {
                DateTime now = DateUtilities.Now();
                DateTime date = Convert.ToDateTime(value);
                TimeSpan timeSpan = DateUtilities.Now() - date;

                if(now.AddDays(-1) < date)
                {
                    tileData.Name = "Today";
                    tileData.Title = tileData.Name.ToUpper();
                }
                else if(now.AddDays(-2) < date)
                {
                    tileData.Name = "Yesterday";
                    tileData.Title = tileData.Name.ToUpper();
                }
                else if (now.AddDays(-7) < date)
                {
                    tileData.Name = String.Format("{0} Day{1}", timeSpan.Days, timeSpan.Days > 1 ? "s" : "");
                    tileData.Title = tileData.Name.ToUpper();
                    tileData.HasImage = true;
                }
                else if (now.AddDays(-14) < date)
                {
                    tileData.Name = "Last Week";
                    // The title breaks onto two lines, whereas the count-style titles are just the
                    // upper-cased name.
                    tileData.Title = "LAST\nWEEK";
                }
                else if (now.AddMonths(-1) < date)
                {
                    tileData.Name = string.Format("{0} Weeks", timeSpan.Days/7);
                    tileData.Title = tileData.Name.ToUpper();
                    tileData.HasImage = true;
                }
                else if (now.AddMonths(-2) < date)
                {
                    tileData.Name = "Last Month";
                    tileData.Title = "LAST\nMONTH";
                }
                else if (now.AddYears(-1) < date)
                {
                    tileData.Name = string.Format("{0} Months", timeSpan.Days / 30);
                    tileData.Title = tileData.Name.ToUpper();
                    tileData.HasImage = true;
                }
                else
                {
                    tileData.Name = string.Format("{0} Year{1}", timeSpan.Days/365, (timeSpan.Days / 365) == 1 ? "" : "s");
                    tileData.Title = tileData.Name.ToUpper();
                    tileData.HasImage = true;
                }

                // Stores the exact age in ticks, which is finer than the bucket label.
                tileData.Data = timeSpan.Ticks;
            }
            else
            {
                tileData.Name = NullTileName;
            }

            return tileData;
        }
    }
}
