/*
 * Exposes read-only values about the running flow and its users for use as flow constants:
 * initiating and current account details, flow status and timing, folder ids, portal and instance
 * URLs, and request headers. Flow values come from tracking data that GetCurrentFlowTrackingData
 * resolves from a stored tracking id or the current FlowEngine, then caches. Initiating-user
 * values come from GetInitiatingAccount, which caches the fetched Account. Current-user values are
 * read again from the root user context on each access. The tracking ids and the initiating
 * account id carry WritableValue, while the cached tracking data and Account objects do not.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using System.Linq.Expressions;
using System.Web;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow
{
    [Writable]
    public class FlowConstantData
    {
        /// <summary>
        /// This variable is an optimization so that we don't have to keep fetching the account
        /// record every time we need an account attribute.
        /// </summary>
        private static ORM<Account> orm = new ORM<Account>();
        /// <summary>
        /// Filled in by GetInitiatingAccount once it resolves the id from the top tracking data, so
        /// later lookups can fetch by id directly.
        /// </summary>
        [WritableValue]
        private string intiatingAccountId;
        /// <summary>
        /// In-memory cache of the fetched account; once it is non-null, GetInitiatingAccount
        /// returns it without another fetch.
        /// </summary>
        private Account initiatingAccount;

	    [WritableValue]
	    private string flowTrackingId; // used to get data off of instance flows (which do not get started by steps)
        /// <summary>
        /// When true, GetCurrentFlowTrackingData returns null instead of throwing if no tracking id
        /// can be found, and the flow getters return null, 0 or default(DateTime).
        /// </summary>
        private bool allowMissingTrackingId;

        /// <summary>
        /// Cached only once non-null; a lookup that yields null is not cached, so it is retried on
        /// the next access.
        /// </summary>
        private AbstractFlowTrackingData current; // sometimes used for optimization
        /// <summary>
        /// Computed once from flowTrackingId and used as the fallback when no tracking data exists
        /// for flowTrackingId itself.
        /// </summary>
        [WritableValue]
        private string topTrackingId; // also for optimization


        public string InitiatingUserEmail
        {
            get
            {
                // Each initiating-user getter returns null, rather than throwing, when no
                // initiating account can be resolved.
                var account = this.GetInitiatingAccount();
                return account == null ? null : account.EmailAddress;
            }
        }

        public string CurrentEventClientSessionId
        {
            get
            {
                // Null when there is no root user context.
                var current = UserContextHolder.GetRootUserContext();
                return current == null ? null : current.ClientEventSessionId;
            }
        }

        public string InitiatingUserId
        {
            get
            {
                var account = this.GetInitiatingAccount();
                return (account == null) ? null : account.AccountID;
            }
        }

        public string InitiatingUserHomeFolder
        {
            get
            {
                var account = this.GetInitiatingAccount();
                return account == null ? null : account.HomeFolderID;
            }
        }

        public bool IsStudio
        {
            // Requires a root user context to be present.
            get { return UserContextHolder.GetRootUserContext().StudioPortal; }
        }

        public string InitiatingUserFullName
        {
            get
            {
                var account = this.GetInitiatingAccount();
                if (account == null)
                    return null;

                // Joins the present name parts with single spaces: first "A", middle null, last
                // "L" gives "A L"; a missing first name leaves a leading space, as in " M L".
                return string.Format("{0}{1}{2}", account.FirstName ?? "",
                                                   account.MiddleInitial == null ? "" : " " + account.MiddleInitial,
                                                   account.LastName == null ? "" : " " + account.LastName);
            }
        }

        public string CurrentUserEmail
        {
            get
            {
                // Current-user getters go through GetCurrentAccount, which throws LoggedException
                // instead of returning null when there is no current user or account.
                return GetCurrentAccount().EmailAddress;
            }
        }
        public string CurrentUserId
        {
            get
            {
                return GetCurrentAccount().AccountID;
            }
        }

        public string CurrentUserHomeFolder
        {
            get
            {
                return GetCurrentAccount().HomeFolderID;
            }
        }

        public string[] CurrentUserGroups
        {
            get
            {
                TorveNor.ServiceLayer.Services.Accounts.Group[] groups = GetCurrentAccount().GetGroupsForCurrentAccount();
                // Null means that we couldn't load the users groups..
                if(groups == null)
                {
                    return new string[] {};
                }
                else
                {
                    // Projects each loaded group to its EntityName.
                    return groups.Select(g => g.EntityName).ToArray();
                }
            }
        }

        public string[] InitiatingUserGroups
        {
            get
            {
                // This reads the initiating account's groups, and gives an empty array when no
                // initiating account can be resolved.
                var account = this.GetInitiatingAccount();
                TorveNor.ServiceLayer.Services.Accounts.Group[] groups = account == null ? null : account.GetGroupsForCurrentAccount();
                // Null means that we couldn't load the users groups..
                if (groups == null)
                {
                    return new string[] { };
                }
                else
                {
                    return groups.Select(g => g.EntityName).ToArray();
                }
            }
        }

        public string CurrentUserFullName
        {
            get
            {
                var account = this.GetCurrentAccount();
                if (account == null)
                    return null;

                return string.Format("{0}{1}{2}", account.FirstName ?? "",
                                                   account.MiddleInitial == null ? "" : " " + account.MiddleInitial,
                                                   account.LastName == null ? "" : " " + account.LastName);
            }
        }

        public string BaseUrlToPortal
        {
            get { return PortalHelper.GetBaseUrl(); }
        }

        public string UrlToFolder
        {
            get
            {
                // Example: FolderId "a b" is URL-encoded to "a+b", giving the query
                // "?folderId=a+b", which PortalHelper turns into a portal URL.
                if (this.FolderId == null)
                    return null;
                
                return PortalHelper.MakePortalUrl(
                    String.Format("?folderId={0}", HttpUtility.UrlEncode(this.FolderId)), false);
            }
        }

        public string FolderId
        {
            get
            {
                if (this.GetCurrentFlowTrackingData() == null)
                    return null;

                // Only persistent flows have a folder; a non-persistent flow yields null even when
                // tracking data exists.
                if (!this.GetCurrentFlowTrackingData().IsPersistent)
                    return null;

                return this.GetCurrentFlowTrackingData().PersistentFolderId;
            }
        }

        public string FolderIdOfParent
        {
            get
            {
                if (this.GetCurrentFlowTrackingData() == null)
                    return null;

                // Same rule as FolderId, applied to the top tracking data, so a subflow reports
                // the folder of its top-level flow.
                if (! this.GetCurrentFlowTrackingData().GetTopTrackingData().IsPersistent )
                    return null;

                return this.GetCurrentFlowTrackingData().GetTopTrackingData().PersistentFolderId;
            }
        }

        public string ServerAdministratorEmail
        {
            get
            {
                var email = ServiceLayer.Settings.GetSettings().ServerAdministratorEmail;
                // A null or empty configured address falls back to the support address constant.
                if (string.IsNullOrEmpty(email))
                    email = ServiceLayer.Constants.SUPPORT_EMAIL_ADDRESS;
                return email;
            }
        }
        public string PortalEmailAddress
        {
            get { return PortalSettingsService.GetInternalPortalSettings().DefaultEmailAddress; }
        }

        public string InitiatingUserOS
        {
            get
           {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                // Initiating OS and machine name come from the top tracking data, so a subflow
                // reports the values recorded for its top-level flow.
                return data.GetTopTrackingData().InitiatingUserOS;
            }
        }

        public string InitiatingUserMachineName
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                return data.GetTopTrackingData().InitiatingUserMachineName;
            }
        }

        public string CurrentUserOS
        {
            get
            {
                // Only session-based root contexts carry session data; any other context, or none,
                // yields null.
                if (UserContextHolder.GetRootUserContext() is SessionUserContext)
                {
                    var sessionValue = (UserContextHolder.GetRootUserContext() as SessionUserContext).SessionValue;
                    return SessionService.GetInstance().GetSessionMachineOS(sessionValue);
                }
                return null;
            }
        }

        public string CurrentUserMachineName
        {
            get
            {
                if (UserContextHolder.GetRootUserContext() is SessionUserContext)
                {
                    var sessionValue = (UserContextHolder.GetRootUserContext() as SessionUserContext).SessionValue;
                    // The value returned is the session's IpAddress.
                    return SessionService.GetInstance().GetSessionData(sessionValue).IpAddress;
                }
                return null;
            }
        }

        public string InstanceName
        {
            get
            {
                return ServiceLayer.Settings.InstanceSettings.AppDomainName;
            }
        }

        public string InstanceUrl
        {
            get
            {
                // Joins the portal base URL and the app domain name with a slash: base B and name
                // N give "B/N".
                return ServiceLayer.Settings.GetSettings().PortalBaseUrl + "/" + ServiceLayer.Settings.InstanceSettings.AppDomainName;
            }
        }

        public Account InitiatingAccount
        {
            get {
                return this.GetInitiatingAccount();
            }
        }

        public Account CurrentAccount
        {
            get
            {
                return this.GetCurrentAccount();
            }
        }

        public string ImpersonationUserText
        {
            get
            {
                // Null unless the root context is an ImpersonateUserContext.
                var context = UserContextHolder.GetRootUserContext() as ImpersonateUserContext;
                if (context != null)
                    return context.GetCurrentUserString();

                return null;
            }
        }

        public string BrowserUserAgent
        {
            get
            {
                var context = UserContextHolder.GetRootUserContext();
                if (context != null)
                    return context.BrowserUserAgent;

                return null;
            }
        }

        public DataPair[] RequestHeaders
        {
            get
            {
                List<DataPair> retState = new List<DataPair>();
                // The null-conditional chain turns a missing HTTP context, request or header
                // collection into an empty loop and so an empty array; otherwise one DataPair is
                // added per header key.
                foreach (var key in CoreUtilities.HttpContextProxy.Context?.Request?.Headers?.Keys ?? new string[] { })
                {
                    retState.Add(new DataPair(key, CoreUtilities.HttpContextProxy.Context.Request.Headers[key]));
                }

                return retState.ToArray();
            }
        }

        /// <summary>
        /// Resolution order is the cached Account, then a fetch by the stored id, then a fetch by
        /// the top tracking data's InitiatingAccountId. A null result is not cached, so each call
        /// repeats the fetches until one succeeds.
        /// </summary>
        private Account GetInitiatingAccount()
        {
            if (initiatingAccount != null)
                return initiatingAccount;

            if ( intiatingAccountId != null ) 
            {
                initiatingAccount = FlowConstantData.orm.Fetch(intiatingAccountId, false, false);
                if (initiatingAccount != null)
                    return initiatingAccount;
            }
            
            // Calls GetCurrentFlowTrackingData, which can throw LoggedException when no tracking
            // id exists and missing ids are not allowed; with no tracking data the chain yields
            // null and the method returns null.
            string initId = this.GetCurrentFlowTrackingData()?.GetTopTrackingData()?.InitiatingAccountId;
            if (!String.IsNullOrEmpty(initId))
            {
                initiatingAccount = FlowConstantData.orm.Fetch(initId, false, false);
                if (initiatingAccount != null)
                {
                    // Stores the resolved id so later calls fetch by id directly.
                    intiatingAccountId = initId;
                    return initiatingAccount;
                }
            }
            return initiatingAccount;
        }

        /// <summary>
        /// Checks UserContextHolder.GetCurrent for presence, then reads the account from the root
        /// user context; if either is missing, it throws LoggedException.
        /// </summary>
        private Account GetCurrentAccount()
        {
            if (UserContextHolder.GetCurrent() == null)
                throw new LoggedException("there's no current user");
            
            Account account = UserContextHolder.GetRootUserContext().GetAccount();
            if (account == null)
                throw new LoggedException("current user's account cannot be null");

            return account;
        }

        /// <summary>
        /// For a known tracking id; GetCurrentFlowTrackingData then loads that flow instead of
        /// asking the current engine.
        /// </summary>
        public FlowConstantData(string flowTrackingId)
        {
            this.flowTrackingId = flowTrackingId;
        }

        /// <summary>
        /// With true, flow getters return null or defaults instead of throwing when no tracking id
        /// is available.
        /// </summary>
        public FlowConstantData(bool allowMissingTrackingId)
        {
            this.allowMissingTrackingId = allowMissingTrackingId;
        }
        
        /// <summary>
        /// Depends on a current FlowEngine for its tracking id; without one, flow getters throw.
        /// </summary>
        public FlowConstantData()
        {

        }

        /// <summary>
        /// Gets the state of the current flow.
        /// </summary>
        /// <value>The state of the flow.</value>
        public string State
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                return data.Status;
            }
        }

        public int PercentComplete
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                // Numeric flow getters return 0 when there is no tracking data.
                if (data == null)
                    return 0;
                return data.PercentComplete;
            }
        }

        public string TopFlowState
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                // Top-flow getters read the same fields from GetTopTrackingData of the current
                // tracking data.
                return data.GetTopTrackingData().Status;
            }
        }

        public int TopFlowPercentComplete
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return 0;
                return data.GetTopTrackingData().PercentComplete;
            }
        }

        public DateTime? NullableDateTime{get; set;}
        public DateTime StartTime
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                // default(DateTime) is DateTime.MinValue, which every time getter returns when
                // there is no tracking data.
                if (data == null)
                    return default(DateTime);
                return data.StartTime;
            }
        }

        public DateTime EndTime
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return default(DateTime);
                return data.EndTime;
            }
        }

        public DateTime TopFlowStartTime
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return default(DateTime);
                return data.GetTopTrackingData().StartTime;
            }
        }

        public DateTime TopFlowEndTime
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return default(DateTime);
                return data.GetTopTrackingData().EndTime;
            }
        }

        public string TopFlowTrackingId
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                // GetTopFlowTrackingData calls GetCurrentFlowTrackingData again, but the non-null
                // data was cached by the first call, so no second lookup happens.
                return this.GetTopFlowTrackingData().FlowTrackingID;
            }
        }

        public string FlowTrackingId
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                // Returns FullFlowTrackingID from the data, not the stored flowTrackingId.
                return data.FullFlowTrackingID;
            }
        }

        public string CurrentFlowId
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                return data.FlowId;

            }
        }

        public string CurrentFlowName
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                // Loads the flow definition through the tracking data to read its name.
                return data.GetFlow().Name;
            }
        }

        public string TopFlowFlowId
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                return this.GetTopFlowTrackingData().FlowId;
            }
        }

        public string TopFlowName
        {
            get
            {
                var data = this.GetCurrentFlowTrackingData();
                if (data == null)
                    return null;
                return this.GetTopFlowTrackingData().GetFlow().Name;
            }
        }

        /// <summary>
        /// Returns the cached data if present. Otherwise it adopts the current engine's tracking id
        /// when none is stored, and returns null or throws if there is still none, depending on
        /// allowMissingTrackingId. It then loads data for that id and, if there is none, falls back
        /// to the top tracking id's data.
        /// </summary>
        private AbstractFlowTrackingData GetCurrentFlowTrackingData()
        {
            if (this.current != null)
                return this.current;

            // The adopted id stays in flowTrackingId, so later calls keep using it even if the
            // current engine changes.
            if (String.IsNullOrEmpty(this.flowTrackingId) && FlowEngine.GetCurrentEngine(false) != null)
                this.flowTrackingId = FlowEngine.GetCurrentEngine(false).CurrentFlowTrackingID;


            if (String.IsNullOrEmpty(this.flowTrackingId))
            {
                if (this.allowMissingTrackingId)
                    return null;
                throw new LoggedException("there is no flow tracking id and no current engine - making this flow constant data have no context");
            }

            current = FlowEngine.GetFlowTrackingData(flowTrackingId);

            // Computed only once per instance unless the lookup leaves it empty.
            if (String.IsNullOrEmpty(topTrackingId))
                this.topTrackingId = FlowEngine.GetTopFlowTrackingId(this.flowTrackingId);

            // Example: if no data exists for flowTrackingId but its top id resolves, the top
            // flow's data is returned and cached as current, so the getters then describe the top
            // flow.
            if (current == null && !String.IsNullOrEmpty(topTrackingId))
                current = FlowEngine.GetFlowTrackingData(topTrackingId);

            return current;
        }

        private AbstractFlowTrackingData GetTopFlowTrackingData()
        {
            // Null only when GetCurrentFlowTrackingData returned null, that is with
            // allowMissingTrackingId and no id, or a failed lookup.
            var data = this.GetCurrentFlowTrackingData();
            if (data == null)
                return null;
            return data.GetTopTrackingData();
        }
    }
}
