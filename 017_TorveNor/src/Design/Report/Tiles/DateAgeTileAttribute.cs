/*
 * Attribute marking a field or property to be grouped into date-age tiles; each call creates a new
 * DateAgeTileProvider.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Tiles;
using System;

namespace TorveNor.Design.Report.Tiles
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DateAgeTileAttribute : BaseTileAttribute
    {
        public override ITileProvider CreateTileProvider()
        {
            return new DateAgeTileProvider();
        }
    }
}
