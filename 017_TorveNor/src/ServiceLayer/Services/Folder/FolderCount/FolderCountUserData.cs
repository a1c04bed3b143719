/*
 * Holds the count state of one client-events session for one maintained folder. When counts are
 * kept per user, FolderCountsToMaintain groups sessions by AccountId and writes LastCount and
 * LastImportant for every session of an account. UpdateFolderCountJob uses ClientSessionId to drop
 * sessions that are no longer registered.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public class FolderCountUserData
    { 
        private int lastCount = 0;
        private bool _lastImportant;
        private String clientSessionId;
        private string accountId; 

        public int LastCount
        {
            get
            {
                return lastCount;
            }

            set
            {
                lastCount = value;
            }
        }

        public string ClientSessionId
        {
            get
            {
                return clientSessionId;
            }

            set
            {
                clientSessionId = value;
            }
        }

        public string AccountId
        {
            get
            {
                return accountId;
            }

            set
            {
                accountId = value;
            }
        }

        public bool LastImportant
        {
            get
            {
                return _lastImportant;
            }

            set
            {
                _lastImportant = value;
            }
        }
    }
}
