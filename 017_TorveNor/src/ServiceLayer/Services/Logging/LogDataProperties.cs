using System;

namespace TorveNor.ServiceLayer.Services.Logging
{
    /// <summary>
    /// The properties the logging enrichers attach to a log event: its number, the call tracking
    /// id, and the client and user session ids.
    /// </summary>
    public class LogDataProperties
    {
        public long LogNumber { get; set; }
        public String CallTrackingId { get; set; }
        public String ClientSessionId { get; set; }
        public String SessionID { get; set; }
    }
}
