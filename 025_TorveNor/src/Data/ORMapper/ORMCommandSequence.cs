/*
 * Hands out increasing sequence numbers under a lock, so concurrent callers each get a distinct
 * value. The first call returns 1.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Utilities;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;

namespace TorveNor.Data.ORMapper
{
    public class ORMCommandSequence
    {
        private ulong sequence = 0;
        private object seqLock = new object();

        public ulong GetNextSequence()
        {
            lock (seqLock)
            {
                // At ulong.MaxValue the counter wraps: that call returns 0, and the next one
                // returns 1.
                return sequence = (sequence == ulong.MaxValue ? 0 : ++sequence);
            }
        }
    }
}
