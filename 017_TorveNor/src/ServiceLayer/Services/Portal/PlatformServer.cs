/*
 * Represents each server node of the cluster as a stored entity, identified by matching its
 * recorded IP address against the local machine's IP. Server lists, the elected job server and the
 * local server's own record are cached in ThreadVariable and TimeBoundVariable fields, so repeated
 * lookups skip the entity cache. Job server election sorts all servers with CompareTo and takes
 * the first one that may run jobs and has checked in recently. A report data source, a child
 * entity for selected work queue names, and a daily job that deletes servers silent for seven days
 * complete the set.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.FlowQueues;
using TorveNor.Design.Properties;
using System.Linq;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [DataContract]
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    [ValidationRules()]
    [Writable()]
    public class PlatformServer : AbstractEntity, IValidationSource, INotifyPropertyChanged, IComparable, IManualArchiveEntity, IArchivedEntity, ILogicalDeleteEntity, TorveNor.Data.ORMapper.IORMEntity
    {
        internal const string VALID_IP_ADDRESS_WITH_VALID_PORT_REGEX = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5]):[0-9]+$";
        internal const string VALID_IP_ADDRESS_REGEX = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
		
        [ORMPrimaryKeyField()]
        private string platformServerId;
        [DataMember]
        [PropertyHidden(false)]
        public string PlatformServerId
        {
            get { return platformServerId; }
            set
            {
                	platformServerId = value;
                OnPropertyChanged("PlatformServerId");
            }
        }
        
        /// <summary>
        /// Starts at construction time, so a newly created record counts as alive for seven minutes
        /// even before any checkin.
        /// </summary>
        [ORMField()]
        private DateTime lastCheckinTime = DateUtilities.Now();
        [DataMember()]
        [PropertyHidden(false)]
        public DateTime LastCheckinTime
        {
            get { return lastCheckinTime; }
            set
            {
                	lastCheckinTime = value;
                OnPropertyChanged("LastCheckinTime");
            }
        }
        
        /// <summary>
        /// Stored through EntityName rather than its own field; the base EntityName and
        /// EntityDescription overrides below exist only to hide them from the property editor.
        /// </summary>
        [DataMember()] 
        [EmptyStringRule()]
        [PropertyClassification(new string[] { "Server Info" }, 0)]
        public string Name
        {
            get
            {
                return this.EntityName;
            }
            set
            {
                this.EntityName = value;
                this.OnPropertyChanged("Name");
            }
        }

        [PropertyHidden]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyHidden]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        [ORMField()]
        private string ipAddress;
        [DataMember()] [EmptyStringRule()]
        [PropertyClassification(new string[] { "Server Info" }, "IP Address", 1)]
        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                	ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        [ORMField()]
        private int jobServerOrder = 1;

        [ORMField()]
        private string version;
        [DataMember()] [EmptyStringRule()]
        [PropertyClassification(new string[] { "Server Info" }, "Version", 2)]
        public string Version
        {
            get { return version; }
            set
            {
                	version = value;
                OnPropertyChanged("Version");
            }
        }

        [ORMField()]
        private string baseURLToPortal;
        [DataMember()]
        [PropertyHidden()]
        public string BaseUrlToPortal
        {
            get { return baseURLToPortal; }
            set { baseURLToPortal = value; }
        }

        /// <summary>
        /// Loads servers through the entity cache with a two-minute freshness window, sorts them
        /// and caches the sorted array, so later calls return the same array instance until that
        /// cache is cleared.
        /// </summary>
        public static PlatformServer[] GetAllServers()
        {
            if (allServers.Value != null) return allServers.Value;

            PlatformServer[] servers = EntityCache<PlatformServer>.GetCache().GetFreshEntities(TimeSpan.FromMinutes(2));
            
            // Sorting uses CompareTo, which puts job-capable servers first in JobServerOrder;
            // GetJobServer depends on this order to pick the preferred server.
            Array.Sort(servers);

            allServers.Value = servers;

            return servers;
        }

        /// <summary>
        /// Returns the first server in sorted order that may be a job server and has checked in
        /// within seven minutes.
        /// </summary>
        public static PlatformServer GetJobServer()
        {
            if (jobServer.Value != null)
                return jobServer.Value;

            foreach (PlatformServer ps in GetAllServers())
            {
                if (ps.CanBeJobServer && ps.IsAlive)
                {
                    jobServer.Value = ps;
                    return ps;
                }
            }

            // A null result is not cached, so the next call searches the list again.
            return null;
        }

        /// <summary>
        /// False whenever the settings report offline or maintenance mode; otherwise the job server
        /// is matched to this instance by IP address, not by PlatformServerId.
        /// </summary>
        public bool IsJobServer
        {
            get
            {
                return !Settings.GetSettings().Offline && !Settings.GetSettings().MaintenanceMode && GetJobServer() != null && GetJobServer().IpAddress == this.IpAddress;
            }
        }

        [ORMField()]
        private bool canBeJobServer = true;
        [DataMember()]
        [PropertyClassification(new string[] { "Server Info" }, "Can Be Job Server", 1)]
        public bool CanBeJobServer
        {
            get
            {
                return canBeJobServer;
            }
            set
            {
                canBeJobServer = value;
                OnPropertyChanged("CanBeJobServer");
            }
        }

        [ORMField()]
        private int jobDelay;
        [PropertyClassification(new string[] { "Server Info" }, "Job Delay In Min", 3)]
        [BooleanPropertyHidden("CanBeJobServer", false)]
        [DataMember()]
        public int JobDelay
        {
            get { return jobDelay; }
            set { jobDelay = value; OnPropertyChanged("JobDelay"); }
        }

        [PropertyClassification(new string[] { "Server Info" }, "Job Server Order", 2)]
        [BooleanPropertyHidden("CanBeJobServer", false)]
        [DataMember()]
        public int JobServerOrder
        {
            get { return jobServerOrder; }
            set { jobServerOrder = value; }
        }

        /// <summary>
        /// Child rows linking this server to the queue names chosen in WorkQueues, keyed by the
        /// platform_server_id column and loaded lazily.
        /// </summary>
        private ORMOneToManyRelationship<PlatformServerQueues> workQueues = new ORMOneToManyRelationship<PlatformServerQueues>("platform_server_id", false) { Lazy = true, DeleteOrphans = true };

        [ORMField]
        private bool runSpecificQueues;

        /// <summary>
        /// Stored inverted in runSpecificQueues, so the field's default of false means every queue
        /// runs.
        /// </summary>
        [PropertyClassification(new string[] { "Work Queues" }, "Run All Queues", 0)]
        public bool RunAllQueues
        {
            get { return !runSpecificQueues; }
            set { runSpecificQueues = !value; OnPropertyChanged("RunAllQueues"); }
        }

        [PropertyHidden]
        public string[] AllWorkQueues
        {
            get { return FlowQueueService.CurrentFlowQueue.FlowQueueNames; }
        }

        [PropertyClassification(new string[] { "Work Queues" }, "Selected Work Queues", 1)]
        [CheckboxListEditor("AllWorkQueues")]
        [BooleanPropertyHidden("RunAllQueues", true)]
        public string[] WorkQueues
        {
            get
            {
                return this.workQueues.Items.Select(s => s.WorkQueueName).ToArray();
            }
            // Null or empty input replaces the items with an empty array; other input rebuilds the
            // list in order while skipping repeats, so ["A","B","A"] stores A and B.
            set
            {
                if (value == null || value.Length == 0)
                {
                    this.workQueues.Items = new PlatformServerQueues[] { };
                }
                else
                {
                    this.workQueues.Clear();
                    foreach (string val in value)
                    {
                        if (!this.workQueues.Items.Any(a => a.WorkQueueName == val))
                        {
                            this.workQueues.Add(new PlatformServerQueues() { WorkQueueName = val });
                        }
                    }
                }
                OnPropertyChanged("WorkQueues");
            }
        }

        [PropertyHidden(true)]
        public string[] AllWorkQueueWorkers
        {
            get { return FlowQueueService.CurrentFlowQueue.FlowQueueWorkerNames; }
        }

        [ORMField]
        private string workerName;

        [PropertyClassification(new string[] { "Work Queues" }, "Worker Profile", 2)]
        [SelectStringEditor("AllWorkQueueWorkers", SelectStringEditorType.DropdownList, true)]
        public string WorkQueueWorker
        {
            get { return workerName; }
            set
            {
                workerName = value;
                OnPropertyChanged("WorkQueueWorker");
            }
        }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.Name))
                return this.Name;
            else
                return "Undefined";
        }


        public bool IsMe
        {
            get
            {
                string myIP = IPVerifier.GetFirstOrClusterIP();
                if (myIP == null)
                    return false;

                LogConstants.SYSTEM.Debug("Checking server self identity for ip {0} == ip {1}", myIP, this.IpAddress);

                return myIP.ToString() == this.IpAddress;
            }
        }

        /// <summary>
        /// Objects that are not PlatformServer instances compare as equal, returning 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            PlatformServer server = obj as PlatformServer;
            if (server == null)
                return 0;

            // Servers that cannot run jobs get 10000 added to their order, so a capable server
            // with order 2 (2) sorts before an incapable one with order 1 (10001).
            int thisOrder = this.CanBeJobServer ? this.JobServerOrder : this.JobServerOrder + 10000;
            int otherOrder = server.CanBeJobServer ? server.jobServerOrder : server.JobServerOrder + 10000;

            if (thisOrder == otherOrder)
            {
                // Equal orders fall back to creation date, placing the older server first.
                return this.CreatedOnDate.CompareTo(server.CreatedOnDate);
            }

            return thisOrder.CompareTo(otherOrder);
        }

        /// <summary>
        /// Alive means a checkin within the last seven minutes: a checkin at 10:00 is alive at
        /// 10:06 and not at 10:08.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                return this.LastCheckinTime.AddMinutes(7) > DateUtilities.FastNow();
            }
        }

        [ORMField()]
        private bool isActiveOnWorkQueues = false;
        [PropertyHidden]
        [DataMember()]
        public bool IsActiveOnWorkQueues
        {
            get { return isActiveOnWorkQueues; }
            set { isActiveOnWorkQueues = value; }
        }

        [ORMField()]
        private bool _offline;
        [PropertyHidden]
        [DataMember()]
        public bool Offline
        {
            get { return _offline; }
            set
            {
                    _offline = value;
            }
        }

        /// <summary>
        /// Uses GetMe(true), so calling this on a server with no record creates one first.
        /// </summary>
        public static void SetActiveOnWorkQueues(bool active)
        {
            PlatformServer server = PlatformServer.GetMe(true);
            if (server.isActiveOnWorkQueues != active)
            {
                server.isActiveOnWorkQueues = active;
                // Writes only the is_active_on_work_queues column, and only when the value
                // changed, so other fields of the cached record are not written back.
                new DynamicORM().Store(server, false, false, new string[] { "is_active_on_work_queues" });
            }
        }

        [ORMField()]
        private string clusterPortalBaesUrl = null;

        [DataMember()]
        public string ClusterPortalBaseUrl
        {
            get { return clusterPortalBaesUrl; }
            set { clusterPortalBaesUrl = value; }
        }

        /// <summary>
        /// Runs before each store, filling defaults and overwriting ClusterPortalBaseUrl with the
        /// current setting every time.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            if (workerName == null || workerName == "")
            {
                // If no worker names are defined, FirstOrDefault yields null and the worker stays
                // empty.
                workerName = FlowQueueService.CurrentFlowQueue.FlowQueueWorkerNames.FirstOrDefault();
            }

            this.ClusterPortalBaseUrl = Settings.GetSettings().ClusterPortalBaseUrl;
        }

        /// <summary>
        /// A missing or malformed IpAddress produces a single fatal issue on the IpAddress
        /// property.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            if (!IsValidIPAddress(this.ipAddress))
            {
                issues.Add(new ValidationIssue(this, "Invalid IP Address", "Invalid IP Address", BreakLevel.Fatal, "IpAddress"));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Strings containing a colon are checked against the pattern that requires a port, all
        /// others against the plain address pattern; null or empty input returns false.
        /// </summary>
        internal static bool IsValidIPAddress(string ip)
        {
            if (!string.IsNullOrEmpty(ip))
            {
                if (ip.Contains(":"))
                    return Regex.IsMatch(ip, VALID_IP_ADDRESS_WITH_VALID_PORT_REGEX);
                else
                    return Regex.IsMatch(ip, VALID_IP_ADDRESS_REGEX);
            }
            return false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the event into a local first avoids a null call if the last subscriber is
        /// removed between the check and the invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Edit and Delete are always offered; a peer check is added depending on whether this
        /// record is the local server.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            actions.Add(new EditEntityAction(typeof(PlatformServer), "Edit Server", null));
            actions.Add(new DeleteEntityAction(typeof(PlatformServer), "Delete Server", null));

            if (this.IsMe)
            {
                // The status text is computed when the action list is built, so it reflects the
                // peer messaging service at that moment, not when the action is shown.
                actions.Add(new DisplayStringAction("Check Peer Messaging Service Status", "Runs a quick test against the peer message service to ensure it is started and listening.", GetPeerCacheTestValue()));
            }

            if (!this.IsMe)
            {
                // Sends an encrypted test value to the remote peer and reports the boolean result,
                // or the exception message on failure, as a popup to the requesting account.
                actions.Add(new SimpleAction("Check Peer Communication", null, () =>
                {
                    try
                    {
                        bool result = NotifyClusterHelper.GetPeerCacheServiceProxy(this).Proxy.TestEncryptionKey(TorveNor.Data.ORMapper.EncryptedConverter.GetEncryptedValue("testvalue", typeof(String)), "testvalue");
                        NotificationService.Instance.SendPopupNotificationToAccount(userContext, userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Peer Message Test", string.Format("Result from ({0}) {1} server: {2}", this.EntityName, this.IpAddress, result)));
                    }
                    catch (Exception ex)
                    {
                        NotificationService.Instance.SendPopupNotificationToAccount(userContext, userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Peer Communication Test Failed", "Failed to communicate with " + Name + ". " + ex.Message));
                    }
                }));
            }

            return actions.ToArray();
        }

        private string GetPeerCacheTestValue()
        {
            return $"Result (true means open and waiting): {PeerMessagingService.IsOpen()}";
        }

        /// <summary>
        /// Adds a five-minute time-bound cache in front of GetMe; a null result is stored but
        /// ignored on the next call, so the lookup is repeated.
        /// </summary>
        public static PlatformServer GetMeWithCache(bool createIfNotFound = true)
        {
            var result = server.Value;
            if (result != null)
                return result;

            result = GetMe(createIfNotFound);
            server.Value = result;
            return result;
        }

        /// <summary>
        /// Finds the local record by IsMe among all servers and creates it when allowed; the result
        /// is cached in myServer.
        /// </summary>
        public static PlatformServer GetMe(bool createIfNotFound = true)
        {
            if (myServer.Value != null)
                return myServer.Value;
            PlatformServer me = GetAllServers().FirstOrDefault(ps => ps.IsMe);

            if (createIfNotFound && me == null)
                me = CreateMe();

            myServer.Value = me;
            return me;
        }

        private static object lockObj = new object();
        /// <summary>
        /// Checks for an existing record, then again inside the lock, so concurrent callers in this
        /// process create at most one record.
        /// </summary>
        public static PlatformServer CreateMe()
        {
            PlatformServer me = GetAllServers().FirstOrDefault(s => s.IsMe);
            if (me != null)
                return me;
            
            String ip = IPVerifier.GetFirstOrClusterIP();

            System.Version version = ZenriVia.FULL_VERSION;

            lock (lockObj)
            {
                // Attempt to find it once more now that we have a lock, to prevent race conditions.
                me = GetAllServers().FirstOrDefault(s => s.IsMe);
                if (me != null)
                {
                    return me;
                }

                me = new PlatformServer();
                me.Name = Environment.MachineName;
                me.LastCheckinTime = DateUtilities.Now();
                me.IpAddress = ip;
                me.BaseUrlToPortal = Settings.GetSettings().PortalBaseUrl;
                me.Version = String.Format("{0}.{1}.{2}.{3}",version.Major, version.Minor, version.Build, version.Revision);
                me.ClusterPortalBaseUrl = Settings.GetSettings().ClusterPortalBaseUrl;
                me.Store();

                return me;
            }
        }

        private static ORM<PlatformServer> orm = new ORM<PlatformServer>();
        /// <summary>
        /// Cache for GetAllServers, GetJobServer and GetMe; each is filled on first use and
        /// returned while non-null.
        /// </summary>
        private static ThreadVariable<PlatformServer[]> allServers = new ThreadVariable<PlatformServer[]>("AllPlatformServer");
        private static ThreadVariable<PlatformServer> jobServer = new ThreadVariable<PlatformServer>("PlatformServer");
        private static ThreadVariable<PlatformServer> myServer = new ThreadVariable<PlatformServer>("MyPlatformServer");
        /// <summary>
        /// Holds the GetMeWithCache result for five minutes.
        /// </summary>
        private static TimeBoundVariable<PlatformServer> server = new TimeBoundVariable<PlatformServer>(TimeSpan.FromMinutes(5));
    }

    /// <summary>
    /// Report source listing all platform servers, reusing the sorted array from GetAllServers and
    /// cached again in its own ThreadVariable.
    /// </summary>
    [Design.Report.AutoRegisterReportElement("Platform Servers", "Infrastructure")]
    [Writable()]
    public class PlatformServerDataSource : TorveNor.Design.Report.ObjectCustomDataSource<PlatformServer>, TorveNor.Design.Report.IReportFilterActionProvider, TorveNor.Design.Report.IReportFilter
    {
        private static ThreadVariable<PlatformServer[]> servers = new ThreadVariable<PlatformServer[]>("AllServers");

        public override object[] GetObjectsForReport()
        {
            if (servers.Value != null) return servers.Value;

            servers.Value = PlatformServer.GetAllServers();

            return servers.Value;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a report row back to its entity through the PlatformServerId column named in
        /// GetKeyFields.
        /// </summary>
        public Design.Report.EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            return new Design.Report.EntityReportAction[] { new Design.Report.EntityReportAction(typeof(PlatformServer), data["PlatformServerId"] as string) };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "PlatformServerId" };
        }
    }

    /// <summary>
    /// One row per work queue name selected for a server, owned by the workQueues relationship.
    /// </summary>
    [ORMEntity()]
    public class PlatformServerQueues : TorveNor.Data.ORMapper.BaseORMEntity
    {
        [ORMPrimaryKeyField()]
        private string platformServerQueueId;
        public String PlatformServerQueueId
        {
            get { return platformServerQueueId; }
            set { platformServerQueueId = value; }
        }

        [ORMField()]
        private String workQueueName;
        public String WorkQueueName
        {
            get { return workQueueName; }
            set { workQueueName = value; }
        }

    }

    /// <summary>
    /// Deletes servers whose last checkin is more than seven days old, first ten seconds after
    /// initialization and then once a day.
    /// </summary>
    public class PlatformServerCleanUpJob : IThreadJob, IInitializable
    {
        private Log log = new Log("PlatformServerCleanUpJob");
        private ORM<PlatformServer> orm = new ORM<PlatformServer>();

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(10), this);
        }

        [WritableValue]
        public string Id
        {
            get { return "Platform Server CleanUp Job"; }
        }

        public void Run()
        {
            try
            {
                // Uses a single delete with a where condition, so all stale rows go in one call.
                orm.Delete(new FieldWhereCondition("last_checkin_time", QueryMatchType.LessThan, System.DateTime.Now.AddDays(-7)));
            }
            catch (Exception ex)
            {
                log.Warn("Could not clean up Platform Server: " + ex.Message);
            }
            finally
            {
                // Rescheduling sits in finally, so a failed delete still gets retried the next
                // day.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this);
            }
        }
    }
}
