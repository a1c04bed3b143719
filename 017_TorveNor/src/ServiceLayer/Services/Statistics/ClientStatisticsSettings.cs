/*
 * Holds the persisted switches that decide which client actions are recorded as statistics and
 * which are summarised, plus the summary interval. Nine plain recording flags default to false.
 * The nine summary flags are nullable, so each getter supplies its own default on first read and
 * writes that default back to the field. Access goes through the static Instance, which caches the
 * object loaded by ModuleSettingsAccessor on first use. GetActions grants the edit action only to
 * accounts with folder edit rights or an administrator right.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [ORMEntity("client_stat_settings")]
    public sealed class ClientStatisticsSettings : AbstractModuleSettings, INotifyPropertyChanged, IInitializable
    {
        /// <summary>
        /// [ORMField] sits on the private fields, so the mapped values are these backing fields;
        /// the public properties only read and write them.
        /// </summary>
        [ORMField]
        private bool navigation = false;
        [ORMField]
        private bool flowRun = false;
        [ORMField]
        private bool formRun = false;
        [ORMField]
        private bool ruleRun = false;
        [ORMField]
        private bool reportRun = false;
        [ORMField]
        private bool login = false;
        [ORMField]
        private bool logout = false;
        [ORMField]
        private bool apiCalls = false;
        [ORMField]
        private bool portalSessionStarted = false;

        /// <summary>
        /// Nullable so that a stored row with no value reads as null, and the matching getter then
        /// picks that flag's default.
        /// </summary>
        [ORMField]
        private Boolean? navigationSummary;
        [ORMField]
        private Boolean? flowRunSummary;
        [ORMField]
        private Boolean? formRunSummary;
        [ORMField]
        private Boolean? ruleRunSummary;
        [ORMField]
        private Boolean? reportRunSummary;
        [ORMField]
        private Boolean? loginSummary;
        [ORMField]
        private Boolean? logoutSummary;
        [ORMField]
        private Boolean? apiCallsSummary;
        [ORMField]
        private Boolean? sessionStartedSummary;
        /// <summary>
        /// Cache filled by the Instance getter; Initialize does not set it.
        /// </summary>
        private static ClientStatisticsSettings _instance;

        public ClientStatisticsSettings() : base()
        {
            this.EntityName = "Client Statistics Settings";
        }

        [PropertyClassification("Settings")]
        public bool Navigation
        {
            get { return this.navigation; }
            set { this.navigation = value; }
        }
        [PropertyClassification("Settings")]
        public bool FlowRun
        {
            get { return this.flowRun; }
            set { this.flowRun = value; }
        }
        [PropertyClassification("Settings")]
        public bool FormRun
        {
            get { return this.formRun; }
            set { this.formRun = value; }
        }
        [PropertyClassification("Settings")]
        public bool ReportRun
        {
            get { return this.reportRun; }
            set { this.reportRun = value; }
        }
        [PropertyClassification("Settings")]
        public bool Login
        {
            get { return this.login; }
            set { this.login = value; }
        }
        [PropertyClassification("Settings")]
        public bool Logout
        {
            get { return this.logout; }
            set { this.logout = value; }
        }
        [PropertyClassification("Settings")]
        public bool ApiCalls
        {
            get { return this.apiCalls; }
            set { this.apiCalls = value; }
        }
        [PropertyClassification("Settings")]
        public bool RuleRun
        {
            get { return this.ruleRun; }
            set { this.ruleRun = value; }
        }
        [PropertyClassification("Settings")]
        public bool PortalSessionStarted
        { 
            get { return this.portalSessionStarted; }
            set { this.portalSessionStarted = value; } 
        }
        [PropertyClassification("Summary Settings")]
        public bool NavigationSummary
        {
            // The first read of a null value stores false back into the field, so a later save
            // writes an explicit value instead of null.
            get { if (this.navigationSummary == null) this.navigationSummary = false; return this.navigationSummary.Value; }
            set { this.navigationSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool FlowRunSummary
        {
            // Flow, form, rule, report and API call summaries default to true; navigation, login,
            // logout and session start summaries default to false.
            get { if (this.flowRunSummary == null) this.flowRunSummary = true; return this.flowRunSummary.Value; }
            set { this.flowRunSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool FormRunSummary
        {
            get { if (this.formRunSummary == null) this.formRunSummary = true; return this.formRunSummary.Value; }
            set { this.formRunSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool RuleRunSummary
        {
            get { if (this.ruleRunSummary == null) this.ruleRunSummary = true; return this.ruleRunSummary.Value; }
            set { this.ruleRunSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool ReportRunSummary
        {
            get { if (this.reportRunSummary == null) this.reportRunSummary = true; return this.reportRunSummary.Value; }
            set { this.reportRunSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool LoginSummary
        {
            get { if (this.loginSummary == null) this.loginSummary = false; return this.loginSummary.Value; }
            set { this.loginSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool LogoutSummary
        {
            get { if (this.logoutSummary == null) this.logoutSummary = false; return this.logoutSummary.Value; }
            set { this.logoutSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool ApiCallsSummary
        {
            get { if (this.apiCallsSummary == null) this.apiCallsSummary = true; return this.apiCallsSummary.Value; }
            set { this.apiCallsSummary = value; }
        }
        [PropertyClassification("Summary Settings")]
        public bool PortalSessionStartedSummary
        {
            get { if (this.sessionStartedSummary == null) this.sessionStartedSummary = false; return this.sessionStartedSummary.Value; }
            set { this.sessionStartedSummary = value; }
        }

        /// <summary>
        /// The folder permission is resolved with a new SystemUserContext for the caller's own
        /// AccountID and then checked bitwise. For example, if the effective permission holds
        /// CanEdit together with other bits, the mask leaves exactly CanEdit and the comparison
        /// passes.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var account = userContext.GetAccount();
            var accountFolderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            //if they have edit permission, or they are an Administrator, show an edit action.
            if (((int)FolderPermission.CanEdit == ((int)accountFolderPermission & (int)FolderPermission.CanEdit)  //is allowed to edit
                || account.GetUserRights<PortalAdministratorModuleRight>() != null                      //is a Portal Administrator
                || account.IsAdministrator()))                                                          //is an Administrator
            {
                // Only one action is offered, the default grid Edit; callers with none of the
                // three rights get an empty array rather than null.
                return new BaseActionType[]
                {
                    new EditEntityAction(typeof(ClientStatisticsSettings), "Edit", "") { IsDefaultGridAction=true },
                };
            }
            else
                return new BaseActionType[0];
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is attached; with
        /// no handler it does nothing.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Loads the settings through ModuleSettingsAccessor and discards the result, leaving the
        /// static cache behind Instance as it was.
        /// </summary>
        public void Initialize()
        {
            ModuleSettingsAccessor<ClientStatisticsSettings>.GetSettings();
        }
        
        /// <summary>
        /// Stored as whole milliseconds; zero means that no value has been set.
        /// </summary>
        [ORMField]
        long summaryTime;
        [PropertyClassification(new[] { "Summary Settings" }, -100)]
        public TimeSpan SummaryTime
        {
            get
            {
                // A stored zero becomes 300000 ms (5 minutes) on read, so setting TimeSpan.Zero
                // reads back as 5 minutes. The default is written into the field, so a later save
                // keeps it.
                if(summaryTime == 0)
                {
                    summaryTime = (long)TimeSpan.FromMinutes(5).TotalMilliseconds;
                }
                return TimeSpan.FromMilliseconds((double)summaryTime);
            }
            set
            {
                // The cast truncates fractions of a millisecond, so 1.9 ms is stored as 1.
                summaryTime = (long)value.TotalMilliseconds;
            }
        }

        /// <summary>
        /// The first access loads the settings and keeps that object; every later access returns
        /// the cached object without calling GetSettings again.
        /// </summary>
        public static ClientStatisticsSettings Instance
        {
            get
            {
                return _instance ?? (_instance = ModuleSettingsAccessor<ClientStatisticsSettings>.GetSettings());
            }
        }

        /// <summary>
        /// True only when all nine recording flags are on; the summary flags are not checked.
        /// SetupAll sets the same nine flags, so SetupAll(true) makes this return true.
        /// </summary>
        public bool CheckAllEnabled()
        {
            return ApiCalls && Navigation && PortalSessionStarted && ReportRun && FlowRun && RuleRun && FormRun && Login && Logout;
        }

        public void SetupAll(bool enabled)
        {
            Login = Logout = FormRun = RuleRun = FlowRun = ReportRun = PortalSessionStarted = Navigation = ApiCalls = enabled;
        }
    }
}
