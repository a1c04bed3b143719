/*
 * Attribute marking a field or property to be grouped by weekday, creating a new
 * DayOfWeekTileProvider per call.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Tiles;
using System;

namespace TorveNor.Design.Report.Tiles
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DayOfWeekTileAttribute : BaseTileAttribute
    {
        public override ITileProvider CreateTileProvider()
        {
            return new DayOfWeekTileProvider();
        }
    }
}
