/*
 * Returns a fixed connection timeout of 60 without reading any configuration.
 */
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    public static class ConnectionUtilities
    {
        public static int GetConnectionTimeout()
        {
            return 60;
        }
    }
}
