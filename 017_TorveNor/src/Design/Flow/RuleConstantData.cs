/*
 * Gives rules facts about the run's initiating user and environment. The full name, groups,
 * account and studio flag are computed on every read from the thread's root user context. Email,
 * id, home folder and start time are plain values set when the object is built.
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;

using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class RuleConstantData
    {
        public string InitiatingUserFullName
        {
            get
            {
                Account account = this.GetCurrentAccount();
                if (account == null) return null;
                // Parts are joined only when present: first "Ana", middle "B" and last "Cole" give
                // "Ana B. Cole"; with no middle initial the result is "Ana Cole", and with no
                // first name it starts with a space.
                return $"{account.FirstName ?? ""}{(account.MiddleInitial == null ? "" : " " + account.MiddleInitial + ".")}{(account.LastName == null ? "" : " " + account.LastName)}";
            }
        }

        public string[] InitiatingUserGroups
        {
            get
            {
                var groups = GetCurrentAccount().GetGroupsForCurrentAccount();
                // A null group list becomes an empty array; otherwise each group contributes its
                // EntityName.
                if (groups == null)
                    return new string[] { };
                return groups.Select(g => g.EntityName).ToArray();
            }
        }

        public string BaseUrlToPortal
        {
            get
            {
                return PortalHelper.GetBaseUrl();
            }
        }

        public bool IsStudio
        {
            get
            {
                return UserContextHolder.GetRootUserContext().StudioPortal;
            }
        }

        public Account InitiatingAccount
        {
            get
            {
                return this.GetCurrentAccount();
            }
        }

        private Account GetCurrentAccount()
        {
            // Checks the current context but reads the account from the root context. A missing
            // current context or a null account throws a LoggedException.
            if (UserContextHolder.GetCurrent() == null) throw new LoggedException("there's no current user");
            Account account = UserContextHolder.GetRootUserContext().GetAccount();
            if (account == null) throw new LoggedException("current user's account cannot be null");
            return account;
        }

        public RuleConstantData()
        {
        }

        public RuleConstantData(
            string initiatingUserEmail,
            string initiatingUserId,
            string initiatingUserHomeFolder
               )
        {
            this.InitiatingUserEmail = initiatingUserEmail;
            this.InitiatingUserId = initiatingUserId;
            this.InitiatingUserHomeFolder = initiatingUserHomeFolder;
            // Only this constructor stamps StartTime; the parameterless one leaves it at the
            // DateTime default.
            this.StartTime = DateUtilities.Now();
        }

        public string InitiatingUserEmail { get; set; }
        public string InitiatingUserId { get; set; }
        public string InitiatingUserHomeFolder { get; set; }
        public DateTime StartTime { get; private set; }
    }
}
