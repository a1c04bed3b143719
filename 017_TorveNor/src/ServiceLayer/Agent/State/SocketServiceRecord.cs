/*
 * Keeps one persisted record of a socket service's ip and port under the fixed key "latest".
 * UpdateLatest fetches that record or creates it when none is stored. It then stamps the current
 * time, port and ip and stores the record, so each call overwrites the same row instead of adding
 * history.
 */
using System;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Agent.State
{
    [ORMEntity()]
    public class SocketServiceRecord : BaseORMEntity
    {
        public const string LATESTRECORDID = "latest";

        public SocketServiceRecord()
        {
            this.statusRecordId = SocketServiceRecord.LATESTRECORDID;
        }

        [ORMPrimaryKeyField]
        public string statusRecordId { get; set; }

        [ORMField(typeof(KeyFieldConverter))]
        public string ip { get; set; }

        [ORMField()]
        public int port { get; set; }

        [ORMField()]
        public DateTime whenRecorded { get; set; }

        public static void UpdateLatest(string ip, int port)
        {
            ORM<SocketServiceRecord> orm = new ORM<SocketServiceRecord>();

            SocketServiceRecord ssr = orm.Fetch(SocketServiceRecord.LATESTRECORDID, false, false);
            if (ssr == null)
            {
                // A new record already carries the key "latest" from the constructor, so the store
                // below targets the same row as an existing one would.
                ssr = new SocketServiceRecord();
            }
            ssr.whenRecorded = DateUtilities.FastNow();
            ssr.port = port;
            ssr.ip = ip;
            orm.Store(ssr);
        }

    }
}
