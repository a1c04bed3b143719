/*
 * Produces one report row per live client event session, naming the account behind each one. Each
 * session's user id is looked up through the account ORM. Sessions whose account cannot be found
 * are left out. ClientEventSessionData is the plain row type returned, carrying the session id,
 * creation time, last ping and account details.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{

    [Design.Flow.AutoRegisterMethodsOnClassAsReportSources(true, "Infrastructure")]
    public static class ClientEventSessionReport
    {
        public static ClientEventSessionData[] GetAllSessions()
        {
            var sessions = ClientEventsService.GetClientEventSessions();
            var result = new List<ClientEventSessionData>();

            // One mapper instance is reused for every session lookup.
            var accountORM = new Data.ORMapper.ORM<Accounts.Account>();
            // A null session collection gives an empty array rather than an error.
            if (sessions != null) {
                foreach (var sess in sessions) 
                { 
                    var account = accountORM.Fetch(sess.UserId, false, false);
                    // Sessions with no matching account, for example those not tied to a stored
                    // user, get no row.
                    if (account != null) {
                        result.Add(new ClientEventSessionData() 
                        { 
                          ClientEventSession = sess.ClientEventsSessionId,
                          CreatedOn = sess.CreatedOn,
                          Userid = account.AccountID,
                          EmailAddress = account.EmailAddress,
                          LastPing = sess.LastPing
                        });
                    }
                }
            }
            return result.ToArray();
        }
    }
    
    public class ClientEventSessionData
    {
        private string clientEventSession;

        public string ClientEventSession {
            get { return clientEventSession; }
            set { clientEventSession = value; }
        }
        private string userid;

        public string Userid {
            get { return userid; }
            set { userid = value; }
        }
        private string emailAddress;

        public string EmailAddress {
            get { return emailAddress; }
            set { emailAddress = value; }
        }
        
        private DateTime createdOn;

        public DateTime CreatedOn {
            get { return createdOn; }
            set { createdOn = value; }
        }
        
        private DateTime lastPing;

        public DateTime LastPing {
            get { return lastPing; }
            set { lastPing = value; }
        }
    }
}
