/*
 * Attribute marking a field or property for plain value tiles, creating a new ValueTileProvider
 * per call.
 */
using TorveNor.Design.Report.Service.Utils;
using System;

namespace TorveNor.Design.Report.Tiles
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ValueTileAttribute : BaseTileAttribute
    {
        public override ITileProvider CreateTileProvider()
        {
            return new ValueTileProvider();
        }
    }
}
