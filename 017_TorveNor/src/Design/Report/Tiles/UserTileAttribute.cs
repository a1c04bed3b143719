/*
 * Attribute marking a field or property for user tiles, creating a new UserTileProvider per call.
 */
using System;

namespace TorveNor.Design.Report.Tiles
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class UserTileAttribute : BaseTileAttribute
    {
        public override ITileProvider CreateTileProvider()
        {
            return new UserTileProvider();
        }
    }
}
