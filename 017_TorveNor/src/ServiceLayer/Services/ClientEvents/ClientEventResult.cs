/*
 * Exposes client event data to reporting through two data sources built on ClientEventResult as a
 * flat row type. One source returns whatever ClientEventsService.GetAllResults yields. The other
 * builds its rows itself by joining each session with each of its subscriptions.
 */
using TorveNor.Design.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Registered under the report name "Client Events" and hands back the service's results array
    /// unchanged.
    /// </summary>
    [AutoRegisterReportElement("Client Events", new string[] { "Infrastructure" })]
     public class ThreadJobsDataSource : ObjectCustomDataSource<ClientEventResult>
    {        
        public override object[] GetObjectsForReport()
        {
            return ClientEventsService.GetAllResults();
        }        
        public override bool FlattenRelatedObjects
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Produces one row per session subscription rather than one per session, so the session timing
    /// fields repeat on every row of the same session.
    /// </summary>
    [AutoRegisterReportElement("Registered Sessions Events", new string[] { "Infrastructure" })]
    public class RegisteredSessionsEventsDataSource : ObjectCustomDataSource<ClientEventResult>
    {
        // A null session list yields an empty array, and a session with no subscriptions
        // contributes no rows. For example, sessions holding 3 and 0 subscriptions give 3 rows,
        // all from the first session.
        public override object[] GetObjectsForReport()
        {
            var sessions = ClientEventsService.GetClientEventSessions();
            List<ClientEventResult> results = new List<ClientEventResult>();
            if (sessions!= null)
            {
                foreach(var session in sessions)
                {
                    foreach(var currSub in session.Subscriptions)
                    {
                        ClientEventResult res = new ClientEventResult();
                        res.EventSession = session.ClientEventsSessionId;
                        res.LastEventFetch = session.LastEventPickup;
                        res.LastWakeupSent = session.LastWakeup;
                        res.LastPing = session.LastPing;
                        // The subscription value goes into EventId. UserId, ObjectData and
                        // WhenQueued are never set here, so they stay null or DateTime.MinValue on
                        // these rows.
                        res.EventId = currSub;
                        results.Add(res);
                    }
                }
            }
            return results.ToArray();
        }
        public override bool FlattenRelatedObjects
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Plain settable row for the client event reports. Each property is backed by its own field
    /// and has no checks, so any combination of filled and empty values is possible.
    /// </summary>
    public class ClientEventResult
    {
        private string userId;

        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        
        private string eventSession;

        public string EventSession
        {
            get { return eventSession; }
            set { eventSession = value; }
        }
        
        private string eventId;

        public string EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }
        
        private string objectData;

        public string ObjectData
        {
            get { return objectData; }
            set { objectData = value; }
        }
        
        private DateTime whenQueued;

        public DateTime WhenQueued
        {
            get { return whenQueued; }
            set { whenQueued = value; }
        }

        /// <summary>
        /// The last three timestamps are copied from session fields by
        /// RegisteredSessionsEventsDataSource. A DateTime that is never assigned reads as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime lastEventFetch;

        public DateTime LastEventFetch
        {
            get { return lastEventFetch; }
            set { lastEventFetch = value; }
        }

        private DateTime lastWakeupSent;

        public DateTime LastWakeupSent
        {
            get { return lastWakeupSent; }
            set { lastWakeupSent = value; }
        }

        private DateTime lastPing;

        public DateTime LastPing
        {
            get { return lastPing; }
            set { lastPing = value; }
        }
        
    }
}
