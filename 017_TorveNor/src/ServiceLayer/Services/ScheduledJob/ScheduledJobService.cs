/*
 * Manages scheduled jobs and scheduled events. It keeps their shared folder in place, lists and
 * filters job schedules from the entity cache, stores schedules through the ORM and decides when
 * each one runs next. Editing works through reflection context providers: the Get...ContextId
 * methods wrap a scheduled item or calendar object in a provider under a fresh GUID and return the
 * context ID. The Save/Update...FromContextId methods look those providers up again to build and
 * store a JobSchedule or EventSchedule. The schedule name constants are both the calendar types
 * these methods accept and the text GetCalendarText and GetEventCalendarText return, so input and
 * output stay matched. Event schedules also get a generated flow on first save and go on the
 * thread job queue when they are due soon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.ServiceLayer.Services.ScheduledJob.Schedules;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Registered as the ScheduledJobService implementation of IScheduledJobService, and reached
    /// through Instance. JobSchedule is the entity type given to BaseEntityService, which supplies
    /// the GetByID call used by RunJobNow.
    /// </summary>
    [AutoRegisterService("ScheduledJobService", typeof(IScheduledJobService))]
    [RegisterUser]
    public class ScheduledJobService : BaseEntityService<JobSchedule>, IScheduledJobService, IInitializableService, IAuthenticatedService, IInitializable
    {
        /// <summary>
        /// Queue that RunEvent puts on-demand event runs on, separate from the Scheduled Events
        /// queue that AddEventToQueue uses.
        /// </summary>
        private const string ON_DEMAND_QUEUE_NAME = "On Demand Jobs Queue";

        /// <summary>
        /// ID of the folder that Initialize makes sure exists; every new JobSchedule and
        /// EventSchedule created in this class is filed under it.
        /// </summary>
        internal const string FOLDER_ID = "SCHEDULED JOBS";

        /// <summary>
        /// Calendar type names. These strings are the keys the calendar switch statements accept
        /// and also the values GetCalendarText and GetEventCalendarText return, so changing one
        /// changes both the accepted input and the reported text.
        /// </summary>
        private const string SPECIFIEDJOB_SCHEDULE = "Specified Job Schedule";
        private const string DAILY_SCHEDULE = "Daily Schedule";
        private const string WEEKLY_SCHEDULE = "Weekly Schedule";
        private const string MONTHLY_SCHEDULE = "Monthly Schedule";
        private const string FIRSTDAYOFMONTH_SCHEDULE = "First Day Of Month Schedule";
        private const string LASTDAYOFMONTH_SCHEDULE = "Last Day Of Month Schedule";
        private const string YEARLY_SCHEDULE = "Yearly Schedule";
        private const string DYNAMIC_SCHEDULE = "Dynamic Schedule";
        private const string TIMESPAN_SCHEDULE = "Time Span Schedule";

        /// <summary>
        /// Preset names. The first three map to a TimeSpanSchedule with a fixed span of 5 minutes,
        /// 15 minutes and 1 hour; Every Day maps to a DailySchedule, the same type as Daily
        /// Schedule.
        /// </summary>
        private const string EVERY_5_MIN_SCHEDULE = "Every 5 Min";
        private const string EVERY_15_MIN_SCHEDULE = "Every 15 Min";
        private const string EVERY_HOUR_SCHEDULE = "Every Hour";
        private const string EVERY_DAY_SCHEDULE = "Every Day";

        /// <summary>
        /// Makes sure the FOLDER_ID folder exists as a child of JOBS AND EVENTS FOLDER. It is
        /// created when the fetch finds nothing, and moved under that parent when it sits somewhere
        /// else.
        /// </summary>
        public void Initialize()
        {
            // The current context is needed only for CreateSubFolder; the ORM fetch and store
            // below run without it being passed.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            ORM<Folder.Folder> orm = new ORM<Folder.Folder>();

            // Get Job Scheduling Folder
            Folder.Folder folder = orm.Fetch(FOLDER_ID, false, false);
            if(folder == null)
            {
                // Creates the folder with the display name Scheduled Jobs, passing the full name
                // of the ScheduledJobsFolder type and the parent folder ID.
                FolderService.Instance.CreateSubFolder(userContext, FOLDER_ID, "Scheduled Jobs", typeof(ScheduledJobsFolder).FullName, "JOBS AND EVENTS FOLDER");
            }
            else if (folder.EntityFolderID != "JOBS AND EVENTS FOLDER")
            {
                // Only the parent reference is corrected; the fetched folder is then stored back
                // with its other fields as they were.
                folder.EntityFolderID = "JOBS AND EVENTS FOLDER";
                orm.Store(folder);
            }

            JobScheduleWorker jobScheduleWorker = new JobScheduleWorker(new SystemUserContext());
        }

        /// <summary>
        /// Returns the instance ServicesHolder provides for IScheduledJobService; the delegate is
        /// what ServicesHolder uses to create a ScheduledJobService when it needs one.
        /// </summary>
        public static IScheduledJobService Instance
        {
            get { return ServicesHolder.GetService<IScheduledJobService>(delegate { return new ScheduledJobService(); }); }
        }

        /// <summary>
        /// Active job schedules only. Inactive ones, including those UpdateJob switched off because
        /// no next run time existed, are left out.
        /// </summary>
        public JobSchedule[] GetPendingJobs()
        {
            return GetJobs(true);
        }

        public JobSchedule[] GetJobs()
        {
            return GetJobs(false);
        }

        /// <summary>
        /// Reads from EntityCache rather than the ORM, so the results are whatever the cache holds.
        /// With onlyActive false the cache's AllEntities array is returned directly; with true a
        /// new filtered array is built.
        /// </summary>
        private JobSchedule[] GetJobs(bool onlyActive)
        {
            if (onlyActive)
            {
                return
                    EntityCache<JobSchedule>.GetCache().AllEntities.Where((js) => js.Active).ToArray();
            }
            return EntityCache<JobSchedule>.GetCache().AllEntities;
        }

        /// <summary>
        /// Matches on ScheduledItem.ShortTypeName with string.Equals, which compares ordinally and
        /// case-sensitively. Jobs without a ScheduledItem are skipped, and inactive jobs are
        /// included. An empty name throws ArgumentNullException just as a null name does.
        /// </summary>
        public JobSchedule[] GetJobsByScheduledItemShortTypeName(AbstractUserContext userContext, string shortTypeName)
        {
            if (string.IsNullOrEmpty(shortTypeName))
                throw new ArgumentNullException("shortTypeName");
            return GetJobs().Where((j) => j.ScheduledItem != null && string.Equals(shortTypeName, j.ScheduledItem.ShortTypeName)).ToArray();
        }

        /// <summary>
        /// Sets RunWhen from the calendar's first run time, with null passed as the previous run.
        /// When that gives no value, RunWhen keeps what it had. No user context is registered
        /// around the store here, unlike RemoveJob and UpdateJob. SaveJobSchedule calls this for
        /// existing schedules as well as new ones.
        /// </summary>
        public void AddJobSchedule(AbstractUserContext userContext, JobSchedule jobSchedule)
        {
            DateTime? runWhen = jobSchedule.GetInitialRunTime(null);
            if (runWhen.HasValue)
            {
                jobSchedule.RunWhen = runWhen.Value;
            }
            ORM<JobSchedule> orm = new ORM<JobSchedule>();
            orm.Store(jobSchedule);
        }

        /// <summary>
        /// Registers userContext for the ORM delete and unregisters it in finally, so it is removed
        /// even when the delete throws.
        /// </summary>
        public void RemoveJob(AbstractUserContext userContext, JobSchedule jobSchedule)
        {
            UserContextHolder.Register(userContext);
            try
            {
                ORM<JobSchedule> orm = new ORM<JobSchedule>();
                orm.Delete(jobSchedule);
            }
            finally
            {
                UserContextHolder.UnRegister(userContext, true);
            }
        }

        /// <summary>
        /// Refuses new schedules, then works out the next run for an active schedule. For example,
        /// an active schedule whose calendar returns a next time gets that time in RunWhen and
        /// becomes visible, while one whose calendar returns null is switched off and hidden. An
        /// inactive schedule is always hidden before it is stored.
        /// </summary>
        public void UpdateJob(AbstractUserContext userContext, JobSchedule jobSchedule)
        {
            if (jobSchedule.IsNew())
            {
                throw new InvalidOperationException("To add a new job schedule AddJobSchedule method should be invoked");
            }
            if (jobSchedule.Active)
            {
                // Unlike AddJobSchedule, which passes null, the schedule's current RunWhen is
                // passed in here.
                DateTime? nextRun = jobSchedule.GetInitialRunTime(jobSchedule.RunWhen);
                if (nextRun != null)
                {

                    // A schedule that has a next run is made visible again, which undoes any
                    // hiding from an earlier update.
                    jobSchedule.Active = true;
                    jobSchedule.RunWhen = nextRun.Value;
                    jobSchedule.Hidden = false;
                }
                else
                {
                    // With no further run the schedule is switched off and hidden, so it is not
                    // left active with an old RunWhen.
                    jobSchedule.Active = false;
                    jobSchedule.Hidden = true;
                }
            }
            else
            {
                jobSchedule.Active = false;
                jobSchedule.Hidden = true;
            }
            // The user context is registered only around the store, and unregistered in finally
            // even if the store throws.
            UserContextHolder.Register(userContext);
            try
            {
                ORM<JobSchedule> orm = new ORM<JobSchedule>();
                orm.Store(jobSchedule);
            }
            finally
            {
                UserContextHolder.UnRegister(userContext, true);
            }
        }
        
        /// <summary>
        /// Because Active is cleared first, UpdateJob takes its inactive branch and hides the
        /// schedule; the Disabled state text is stored along with it.
        /// </summary>
        public void DisableJob(AbstractUserContext userContext, JobSchedule jobSchedule)
        {
            jobSchedule.Active = false;
            jobSchedule.State = "Disabled";
            UpdateJob(userContext, jobSchedule);
        }
        
        /// <summary>
        /// Re-enabling clears the failure count and takes RunWhen from GetNextRunTime, then stores
        /// through the entity's own Store. So, unlike UpdateJob, it neither checks IsNew nor
        /// registers userContext.
        /// </summary>
        public void EnableJob(AbstractUserContext userContext, JobSchedule jobSchedule)
        {
            jobSchedule.Hidden = false;
            jobSchedule.Active = true;
            jobSchedule.CurrentFailedCount = 0;
            jobSchedule.RunWhen = jobSchedule.GetNextRunTime();
            jobSchedule.State = "Enabled";
            jobSchedule.Store();
        }

        /// <summary>
        /// Creates a fresh scheduled item for a type name known to ScheduledItemsFactory and
        /// registers it as a ReflectionContextProvider for editing. An unknown name returns null; a
        /// null or empty name throws ArgumentException. The returned ID is what
        /// SaveScheduleJobFromContextId later receives as jobContextId.
        /// </summary>
        public string GetScheduleJobContextId(AbstractUserContext userContext, string shortTypeName)
        {
            if (string.IsNullOrEmpty(shortTypeName))
            {
                throw new ArgumentException("ShortTypeName is null or empty");
            }
            object scheduledItem = null;
            // The ContainsKey check keeps unknown names away from CreateScheduledItem, so they end
            // with a null result.
            if (ScheduledItemsFactory.ScheduledItems.ContainsKey(shortTypeName))
            {
                scheduledItem = ScheduledItemsFactory.CreateScheduledItem(shortTypeName);
            }
            string contextId = null;

            if (scheduledItem != null)
            {
                // A new GUID per call gives each editing session its own provider; the ID returned
                // is whatever RegisterContext gives back for it.
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }

                ReflectionContextProvider provider = new ReflectionContextProvider(scheduledItem);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }
            
            return contextId;
        }

        /// <summary>
        /// Returns false when no provider is found for contextId, and true only when the provider
        /// reports at least one root node.
        /// </summary>
        public bool IsScheduleJobContextEditable(AbstractUserContext userContext, string contextId)
        {
            if (string.IsNullOrEmpty(contextId))
            {
                throw new ArgumentException("contextId is null or empty");
            }
            // Get is called with true, true, false, the same arguments
            // SaveScheduleJobRespectJobEditable uses when jobEditable is false.
            IContextProvider contextProvider = ContextProviderRegistration.Get(contextId, true, true, false);
            if (contextProvider == null)
            {
                return false;
            }
            ContextNode[] contextNodes = contextProvider.GetRootNodes();
            return contextNodes != null && !ArrayUtilities.IsEmpty(contextNodes);
        }

        /// <summary>
        /// Names offered for new jobs; each one is a key that GetScheduleJobContextId accepts.
        /// </summary>
        public string[] GetScheduleJobsNames(AbstractUserContext userContext)
        {
            return ScheduledItemsFactory.ScheduledItems.Keys.ToArray();
        }

        /// <summary>
        /// Builds a fresh, unsaved calendar for a calendar type name and registers it for editing.
        /// For example, Every 15 Min gives a TimeSpanSchedule with SpecifiedTimeSpan 00:15:00, and
        /// Every Day gives a default DailySchedule. A name that matches no case leaves
        /// originalSchedule null, and null is returned.
        /// </summary>
        public string GetCalendarContextId(AbstractUserContext userContext, string calendarType)
        {
            if (string.IsNullOrEmpty(calendarType))
            {
                throw new ArgumentException("CalendarType is null or empty");
            }
            JobScheduleCalendar originalSchedule = null;

            switch (calendarType)
            {
                case SPECIFIEDJOB_SCHEDULE:
                    originalSchedule = new SpecifiedJobSchedule();
                    break;
                case DAILY_SCHEDULE:
                    originalSchedule = new DailySchedule();
                    break;
                case WEEKLY_SCHEDULE:
                    originalSchedule = new WeeklySchedule();
                    break;
                case MONTHLY_SCHEDULE:
                    originalSchedule = new MonthlySchedule();
                    break;
                case FIRSTDAYOFMONTH_SCHEDULE:
                    originalSchedule = new FirstDayOfMonthSchedule();
                    break;
                case LASTDAYOFMONTH_SCHEDULE:
                    originalSchedule = new LastDayOfMonthSchedule();
                    break;
                case YEARLY_SCHEDULE:
                    originalSchedule = new YearlySchedule();
                    break;
                case DYNAMIC_SCHEDULE:
                    originalSchedule = new DynamicSchedule();
                    break;
                case TIMESPAN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule();
                    break;

                case EVERY_5_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0,0,5,0) };
                    break;
                case EVERY_15_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0,0,15,0) };
                    break;
                case EVERY_HOUR_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0,1,0,0) };
                    break;
                case EVERY_DAY_SCHEDULE:
                    originalSchedule = new DailySchedule();
                    break;
            }
            string contextId = null;

            if (originalSchedule != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }
                ReflectionContextProvider provider = new ReflectionContextProvider(originalSchedule);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Wraps the stored job's ScheduledItem in a new provider; when no job has jobScheduleId,
        /// null is returned.
        /// </summary>
        public string GetEditingScheduleJobContextId(AbstractUserContext userContext, string jobScheduleId)
        {
            ORM<JobSchedule> orm = new ORM<JobSchedule>();
            JobSchedule js = orm.Fetch(jobScheduleId, false, false);

            string contextId = null;
            if (js != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }

                ReflectionContextProvider provider = new ReflectionContextProvider(js.ScheduledItem);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Works like GetCalendarContextId, except that when the stored job already has a calendar
        /// of the requested type, that calendar is wrapped instead of a new one, so the editor
        /// starts from its current settings. A type different from the stored one, or no stored job
        /// at all, gives a default calendar.
        /// </summary>
        public string GetEdittingCalendarContextId(AbstractUserContext userContext, string jobScheduleId, string calendarType)
        {
            if (string.IsNullOrEmpty(calendarType))
            {
                throw new ArgumentException("CalendarType is null or empty");
            }

            ORM<JobSchedule> orm = new ORM<JobSchedule>();
            JobSchedule js = orm.Fetch(jobScheduleId, false, false);

            JobScheduleCalendar originalSchedule = null;

            switch (calendarType)
            {
                case SPECIFIEDJOB_SCHEDULE:
                    if (js != null && js.Calendar is SpecifiedJobSchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new SpecifiedJobSchedule();
                    }
                    break;
                case DAILY_SCHEDULE:
                    if (js != null && js.Calendar is DailySchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DailySchedule();
                    }
                    break;
                case WEEKLY_SCHEDULE:
                    if (js != null && js.Calendar is WeeklySchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new WeeklySchedule();
                    }
                    break;
                case MONTHLY_SCHEDULE:
                    if (js != null && js.Calendar is MonthlySchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new MonthlySchedule();
                    }
                    break;
                case FIRSTDAYOFMONTH_SCHEDULE:
                    if (js != null && js.Calendar is FirstDayOfMonthSchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new FirstDayOfMonthSchedule();
                    }
                    break;
                case LASTDAYOFMONTH_SCHEDULE:
                    if (js != null && js.Calendar is LastDayOfMonthSchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new LastDayOfMonthSchedule();
                    }
                    break;
                case YEARLY_SCHEDULE:
                    if (js != null && js.Calendar is YearlySchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new YearlySchedule();
                    }
                    break;
                case DYNAMIC_SCHEDULE:
                    if (js != null && js.Calendar is DynamicSchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DynamicSchedule();
                    }
                    break;
                case TIMESPAN_SCHEDULE:
                    if (js != null && js.Calendar is TimeSpanSchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new TimeSpanSchedule();
                    }
                    break;


                // Presets never reuse the stored calendar, even when it already has the same span;
                // they always get a new TimeSpanSchedule with their fixed span.
                case EVERY_5_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 0, 5, 0) };
                    break;
                case EVERY_15_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 0, 15, 0) };
                    break;
                case EVERY_HOUR_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 1, 0, 0) };
                    break;
                // Every Day reuses a stored DailySchedule just as Daily Schedule does, which
                // matches GetCalendarText reporting a DailySchedule as Every Day.
                case EVERY_DAY_SCHEDULE:
                    if (js != null && js.Calendar is DailySchedule)
                    {
                        originalSchedule = js.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DailySchedule();
                    }
                    break;
            }
            string contextId = null;

            if (originalSchedule != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }
                ReflectionContextProvider provider = new ReflectionContextProvider(originalSchedule);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Always treats the job context as editable, and drops the new JobScheduleID that
        /// SaveScheduleJobRespectJobEditable returns.
        /// </summary>
        public void SaveScheduleJobFromContextId(AbstractUserContext userContext, string jobContextId, string calendarContextId, string jobName, string jobDescription)
        {
            SaveScheduleJobRespectJobEditable(userContext, jobContextId, true, calendarContextId, jobName, jobDescription);
        }

        /// <summary>
        /// Creates a new JobSchedule from a job context and a calendar context and returns its
        /// JobScheduleID. The jobEditable flag only changes the second argument passed to
        /// ContextProviderRegistration.Get. Null is returned when no ReflectionContextProvider is
        /// found for jobContextId; both IDs must be non-empty or ArgumentException is thrown.
        /// </summary>
        public string SaveScheduleJobRespectJobEditable(AbstractUserContext userContext, string jobContextId, bool jobEditable, string calendarContextId, string jobName, string jobDescription)
        {
            string result = null;
            if (string.IsNullOrEmpty(jobContextId))
            {
                throw new ArgumentException("JobContextId is null or empty");
            }
            if (string.IsNullOrEmpty(calendarContextId))
            {
                throw new ArgumentException("CalendarContextId is null or empty");
            }
            ReflectionContextProvider jobProvider = null;

            if (jobEditable)
            {
                jobProvider = ContextProviderRegistration.Get(jobContextId, false, true, false) as ReflectionContextProvider;
            }
            else
            {
                jobProvider = ContextProviderRegistration.Get(jobContextId, true, true, false) as ReflectionContextProvider;
            }
            if (jobProvider != null)
            {
                // A null jobScheduleId makes SaveJobSchedule create a new schedule instead of
                // updating a stored one.
                result = SaveJobSchedule(userContext, jobProvider.Target, calendarContextId, null, jobName, jobDescription);
            }
            return result;
        }

        /// <summary>
        /// Shared by the save and update paths. With a jobScheduleId the stored schedule is fetched
        /// and changed, and a missing one returns null without storing anything; without one, a new
        /// schedule is started in FOLDER_ID. Name, description, calendar and scheduled item are
        /// then applied, and the result goes through AddJobSchedule, which sets RunWhen again and
        /// stores it.
        /// </summary>
        private string SaveJobSchedule(AbstractUserContext userContext, object jobData, string calendarContextId, string jobScheduleId, string jobName, string jobDescription)
        {
            JobSchedule js = null;
            if (!string.IsNullOrEmpty(jobScheduleId))
            {
                ORM<JobSchedule> orm = new ORM<JobSchedule>();
                js = orm.Fetch(jobScheduleId, false, false);
                if (js == null)
                {
                    return null;
                }
            }
            else
            {
                // New schedules start with zero failures; a fetched schedule keeps its existing
                // count.
                js = new JobSchedule();
                js.EntityFolderID = FOLDER_ID;

                js.CurrentFailedCount = 0;
            }

            js.EntityName = jobName;
            js.EntityDescription = jobDescription;

            // The calendar is replaced only when its provider is found, so otherwise an existing
            // schedule keeps its old calendar. The as cast leaves Calendar null when the target is
            // not a JobScheduleCalendar.
            if (!string.IsNullOrEmpty(calendarContextId))
            {
                ReflectionContextProvider calendarProvider = ContextProviderRegistration.Get(calendarContextId, false, true, false) as ReflectionContextProvider;
                if (calendarProvider != null)
                {
                    js.Calendar = calendarProvider.Target as JobScheduleCalendar;
                }
            }

            // The as cast gives null when jobData is not an IScheduledItem, and the schedule is
            // still stored with that null.
            js.ScheduledItem = jobData as IScheduledItem;

            AddJobSchedule(userContext, js);
            return js.JobScheduleID;
        }

        public void UpdateScheduleJobFromContextId(AbstractUserContext userContext, string jobScheduleId, string jobContextId, string calendarContextId, string jobName, string jobDescription)
        {
            UpdateScheduleJobRespectJobEditable(userContext, jobScheduleId, true, jobContextId, calendarContextId, jobName, jobDescription);
        }

        /// <summary>
        /// Updates a stored job from edit contexts. Unlike the save path, no IDs are checked here.
        /// A missing provider, or a job ID that fetches nothing, makes the call do nothing, because
        /// the result of SaveJobSchedule is ignored.
        /// </summary>
        public void UpdateScheduleJobRespectJobEditable(AbstractUserContext userContext, string jobScheduleId, bool jobEditable, string jobContextId, string calendarContextId, string jobName, string jobDescription)
        {
            ReflectionContextProvider jobProvider = null;

            if (jobEditable)
            {
                jobProvider = ContextProviderRegistration.Get(jobContextId, false, true, false) as ReflectionContextProvider;
            }
            else
            {
                jobProvider = ContextProviderRegistration.Get(jobContextId, true, true, false) as ReflectionContextProvider;
            }

            if (jobProvider != null)
            {
                SaveJobSchedule(userContext, jobProvider.Target, calendarContextId, jobScheduleId, jobName, jobDescription);
            }
        }

        /// <summary>
        /// Maps a stored job's calendar back to the type name its editor should show. The checks
        /// run in this order and the first match wins; a DailySchedule is reported as Every Day,
        /// never as Daily Schedule. Null is returned when the job or its calendar is missing or of
        /// no listed type.
        /// </summary>
        public string GetCalendarText(AbstractUserContext userContext, string jobScheduleId)
        {
            ORM<JobSchedule> orm = new ORM<JobSchedule>();
            JobSchedule js = orm.Fetch(jobScheduleId, false, false);

            if (js != null)
            {
                if (js.Calendar is SpecifiedJobSchedule)
                {
                    return SPECIFIEDJOB_SCHEDULE;
                }
                if (js.Calendar is DailySchedule)
                {
                    return EVERY_DAY_SCHEDULE;
                }
                if (js.Calendar is WeeklySchedule)
                {
                    return WEEKLY_SCHEDULE;
                }
                if (js.Calendar is MonthlySchedule)
                {
                    return MONTHLY_SCHEDULE;
                }
                if (js.Calendar is FirstDayOfMonthSchedule)
                {
                    return FIRSTDAYOFMONTH_SCHEDULE;
                }
                if (js.Calendar is LastDayOfMonthSchedule)
                {
                    return LASTDAYOFMONTH_SCHEDULE;
                }
                if (js.Calendar is YearlySchedule)
                {
                    return YEARLY_SCHEDULE;
                }
                if (js.Calendar is DynamicSchedule)
                {
                    return DYNAMIC_SCHEDULE;
                }

                // Spans are compared by exact tick count. Five minutes is 3,000,000,000 ticks of
                // 100 ns, so 00:05:00 gives Every 5 Min, while 00:10:00 matches none of the
                // presets and gives Time Span Schedule.
                if (js.Calendar is TimeSpanSchedule)
                {
                    TimeSpan timespan = (js.Calendar as TimeSpanSchedule).SpecifiedTimeSpan;
                    if (timespan.Ticks == new TimeSpan(0, 0, 5, 0).Ticks)
                    {
                        return EVERY_5_MIN_SCHEDULE;
                    }
                    if (timespan.Ticks == new TimeSpan(0, 0, 15, 0).Ticks)
                    {
                        return EVERY_15_MIN_SCHEDULE;
                    }
                    if (timespan.Ticks == new TimeSpan(0, 1, 0, 0).Ticks)
                    {
                        return EVERY_HOUR_SCHEDULE;
                    }
                    return TIMESPAN_SCHEDULE;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets up the run time the same way AddJobSchedule does, then offers the stored event to
        /// the queue when it is enabled and has a RunWhen; AddEventToQueue may still turn it down.
        /// </summary>
        public void AddEventSchedule(AbstractUserContext userContext, EventSchedule eventSchedule)
        {
            DateTime? runWhen = eventSchedule.GetInitialRunTime(null);

            if (runWhen.HasValue)
            {
                eventSchedule.RunWhen = runWhen.Value;
            }
            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            orm.Store(eventSchedule);
            //Add to the queue.
            if (eventSchedule.IsEnabled && eventSchedule.RunWhen != null)
            {
                AddEventToQueue(userContext, eventSchedule);
            }
        }

        /// <summary>
        /// Event handler names from ScheduledItemsFactory; each one is a key that
        /// GetScheduleEventContextId accepts.
        /// </summary>
        public string[] GetScheduleEventsNames(AbstractUserContext userContext)
        {
            return ScheduledItemsFactory.EventHandlers.Keys.ToArray();
        }

        /// <summary>
        /// Event counterpart of GetScheduleJobContextId: a fresh event handler for a known name is
        /// registered for editing, and an unknown name gives null.
        /// </summary>
        public string GetScheduleEventContextId(AbstractUserContext userContext, string shortTypeName)
        {
            if (string.IsNullOrEmpty(shortTypeName))
            {
                throw new ArgumentException("ShortTypeName is null or empty");
            }
            object scheduledItem = null;
            if (ScheduledItemsFactory.EventHandlers.ContainsKey(shortTypeName))
            {
                scheduledItem = ScheduledItemsFactory.CreateEventHandler(shortTypeName);
            }
            string contextId = null;

            if (scheduledItem != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }

                ReflectionContextProvider provider = new ReflectionContextProvider(scheduledItem);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Wraps the stored event's ScheduledItem in a new provider; null when no event has
        /// eventScheduleId.
        /// </summary>
        public string GetEditingScheduleEventContextId(AbstractUserContext userContext, string eventScheduleId)
        {
            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            EventSchedule es = orm.Fetch(eventScheduleId, false, false);

            string contextId = null;
            if (es != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }

                ReflectionContextProvider provider = new ReflectionContextProvider(es.ScheduledItem);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Creates a new event schedule from the event and calendar contexts. Both IDs must be
        /// non-empty; when the event provider is not found, nothing is saved and no error is
        /// raised.
        /// </summary>
        public void SaveScheduleEventFromContextId(AbstractUserContext userContext, string eventContextId, string calendarContextId, 
                                                        string entityName, string description, bool requeueFailedAction, bool createTaskOnJobFailure)
        {
            if (string.IsNullOrEmpty(eventContextId))
            {
                throw new ArgumentException("EventContextId is null or empty");
            }
            if (string.IsNullOrEmpty(calendarContextId))
            {
                throw new ArgumentException("CalendarContextId is null or empty");
            }
            ReflectionContextProvider eventProvider = ContextProviderRegistration.Get(eventContextId, false, true, false) as ReflectionContextProvider;
            if (eventProvider != null)
            {
                this.SaveEventSchedule(userContext, eventProvider.Target, calendarContextId, null, entityName, description, requeueFailedAction, createTaskOnJobFailure);
            }
        }

        /// <summary>
        /// With an eventScheduleId the stored event is fetched, a missing one ends the call, and
        /// its FlowId is kept; otherwise a new event is started in FOLDER_ID. When no FlowId is
        /// available, a new flow is generated from the event data. All fields are then applied and
        /// the event goes through AddEventSchedule.
        /// </summary>
        private void SaveEventSchedule(AbstractUserContext userContext, object eventData, string calendarContextId, string eventScheduleId, string entityName, string description, bool requeueFailedAction, bool createTaskOnJobFailure)
        {
            EventSchedule es = null;
            string flowId = string.Empty;

            if (!string.IsNullOrEmpty(eventScheduleId))
            {
                ORM<EventSchedule> orm = new ORM<EventSchedule>();
                es = orm.Fetch(eventScheduleId, false, false);
                if (es == null)
                {
                    return;
                }


                if (!string.IsNullOrEmpty(es.FlowId))
                {
                    flowId = es.FlowId;
                }
            }
            else
            {
                es = new EventSchedule();
                es.EntityFolderID = FOLDER_ID;
            }

            // As with jobs, the calendar changes only when the calendar provider is found.
            if (!string.IsNullOrEmpty(calendarContextId))
            {
                ReflectionContextProvider calendarProvider = ContextProviderRegistration.Get(calendarContextId, false, true, false) as ReflectionContextProvider;
                if (calendarProvider != null)
                {
                    es.Calendar = calendarProvider.Target as JobScheduleCalendar;
                }
            }
            // Only events without a flow get one, so updating an event that already has a FlowId
            // never creates a second flow.
            if (string.IsNullOrEmpty(flowId))
            {
                string flowInputData = null;
                Type eventDataType = null;

                // FlowInputData and EventDataType are read by reflection, so any event data type
                // can supply them. If a property is missing, or its value is not a string or a
                // Type, the value passed on stays null.
                Type eventDataTypeType = eventData.GetType();
                if (eventDataTypeType != null)
                {
                    PropertyInfo flowInputDataP = eventDataTypeType.GetProperty("FlowInputData");
                    PropertyInfo eventDataTypeP = eventDataTypeType.GetProperty("EventDataType");
                    if (flowInputDataP != null)
                    {
                        flowInputData = flowInputDataP.GetValue(eventData, null) as string;
                    }

                    if (eventDataTypeP != null)
                    {
                        eventDataType = eventDataTypeP.GetValue(eventData, null) as Type;
                    }
                }
                // eventDataType is cast to the type the CreateFlowForEvent parameter takes, and
                // the event's entity name becomes the requested flow name.
                flowId = CreateFlowForEvent(userContext, entityName, flowInputData, (QuameVex)eventDataType);

                // When the item is an AbstractEventScheduledItem, the generated flow ID is written
                // onto the item as well as onto the schedule below.
                AbstractEventScheduledItem itemToSet = eventData as AbstractEventScheduledItem;
                if (itemToSet != null)
                {
                    itemToSet.FlowId = flowId;
                }
            }


            es.ScheduledItem = eventData as IScheduledItem;
            es.EntityName = entityName;
            es.EntityDescription = description;
            es.FlowId = flowId;
            es.RequeueFailedActions = requeueFailedAction;
            es.CreateTaskOnEventFailure = createTaskOnJobFailure;

            // Nothing is stored when eventData is not an IScheduledItem, and CreateFlowForEvent
            // has already run by this point.
            if (es.ScheduledItem != null)
            {
                this.AddEventSchedule(userContext, es);
            }
        }

        /// <summary>
        /// Creates and saves an empty flow for an event and returns its ComponentRegistrationId, or
        /// null when the folder with the fixed ID used here is not found. The folder lookup and the
        /// save use the current context from UserContextHolder, while the name lookups use
        /// userContext.
        /// </summary>
        private string CreateFlowForEvent(AbstractUserContext userContext, string flowName, string flowInputData, DecisionsType decisionsType)
        {
            Folder.Folder scheduledJobsFolder = TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), "5ac2de82-432a-470b-bc81-ca0a3455f63f");
            if (scheduledJobsFolder != null)
            {
                ElementRegistration[] existingFlow = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, "5ac2de82-432a-470b-bc81-ca0a3455f63f", flowName);

                // Finds a free name by adding a counter. For example, if Nightly exists the loop
                // tries Nightly [1], then Nightly [2], and stops at the first name with no match
                // in the folder.
                if (existingFlow != null && existingFlow.Length > 0)
                {
                    string baseFlowName = flowName;
                    int i = 1;
                    do
                    {
                        flowName = string.Format("{0} [{1}]", baseFlowName, i++);

                        existingFlow = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, "5ac2de82-432a-470b-bc81-ca0a3455f63f", flowName);

                    } while (existingFlow != null && existingFlow.Length > 0);
                }

                ElementRegistration newElement = new ElementRegistration();

                TorveNor.Design.Flow.Flow flow = new TorveNor.Design.Flow.Flow();


                // The flow gets one input built from decisionsType and flowInputData, a start
                // step, and an end step placed at (100, 100).
                List<FlowInputDataDescription> input = new List<FlowInputDataDescription>();
                input.Add(FlowInputDataDescription.Create(new DataDescription(decisionsType, flowInputData, false, false, true)));
                flow.Input = input.ToArray();
                flow.AddStep(new FlowStep(new Design.Flow.StepImplementations.StartStep()));
                flow.AddStep(new FlowStep(new Design.Flow.StepImplementations.EndStep()) { X = 100, Y = 100 });
                
                newElement.EntityFolderID = scheduledJobsFolder.FolderID;
                newElement.EntityName = string.Format("{0}", flowName);
                newElement.ElementAttribute = new ElementType[] { ElementType.Flow };
                // A new GUID becomes the registration ID, which is returned and stored on the
                // event as its FlowId.
                newElement.ComponentRegistrationId = System.Guid.NewGuid().ToString();
                
                // The flow object is serialized and saved as the configuration data of the new
                // element.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), newElement, ObjectGraphSerializer.Serialize(flow));
                return newElement.ComponentRegistrationId;
            }
            return null;
        }
        /// <summary>
        /// Checks all three IDs, then updates the stored event through SaveEventSchedule. A missing
        /// provider or a missing event leaves everything unchanged.
        /// </summary>
        public void UpdateScheduleEventFromContextId(AbstractUserContext userContext, string eventScheduleId, string eventContextId, string calendarContextId,
                                                        string entityName, string description, bool requeueFailedAction, bool createTaskOnJobFailure)
        {
            if (string.IsNullOrEmpty(eventScheduleId))
            {
                throw new ArgumentException("EventScheduleId is null or empty");
            }
            if (string.IsNullOrEmpty(eventContextId))
            {
                throw new ArgumentException("EventContextId is null or empty");
            }
            if (string.IsNullOrEmpty(calendarContextId))
            {
                throw new ArgumentException("CalendarContextId is null or empty");
            }

            ReflectionContextProvider eventProvider = ContextProviderRegistration.Get(eventContextId, false, true, false) as ReflectionContextProvider;

            if (eventProvider != null)
            {
                this.SaveEventSchedule(userContext, eventProvider.Target, calendarContextId, eventScheduleId, entityName, description, requeueFailedAction, createTaskOnJobFailure);
            }
        }

        /// <summary>
        /// Event version of GetCalendarText. Here SpecifiedJobSchedule is checked after
        /// DynamicSchedule, and a DailySchedule is again reported as Every Day.
        /// </summary>
        public string GetEventCalendarText(AbstractUserContext userContext, string eventScheduleId)
        {
            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            EventSchedule es = orm.Fetch(eventScheduleId, false, false);

            if (es != null)
            {
                if (es.Calendar is DailySchedule)
                {
                    return EVERY_DAY_SCHEDULE;
                }
                if (es.Calendar is WeeklySchedule)
                {
                    return WEEKLY_SCHEDULE;
                }
                if (es.Calendar is MonthlySchedule)
                {
                    return MONTHLY_SCHEDULE;
                }
                if (es.Calendar is FirstDayOfMonthSchedule)
                {
                    return FIRSTDAYOFMONTH_SCHEDULE;
                }
                if (es.Calendar is LastDayOfMonthSchedule)
                {
                    return LASTDAYOFMONTH_SCHEDULE;
                }
                if (es.Calendar is YearlySchedule)
                {
                    return YEARLY_SCHEDULE;
                }
                if (es.Calendar is DynamicSchedule)
                {
                    return DYNAMIC_SCHEDULE;
                }
                if (es.Calendar is SpecifiedJobSchedule)
                {
                    return SPECIFIEDJOB_SCHEDULE;
                }

                // Same exact tick comparison as the job version: 01:00:00 gives Every Hour, and
                // any unlisted span gives Time Span Schedule.
                if (es.Calendar is TimeSpanSchedule)
                {
                    TimeSpan timespan = (es.Calendar as TimeSpanSchedule).SpecifiedTimeSpan;
                    if (timespan.Ticks == new TimeSpan(0, 0, 5, 0).Ticks)
                    {
                        return EVERY_5_MIN_SCHEDULE;
                    }
                    if (timespan.Ticks == new TimeSpan(0, 0, 15, 0).Ticks)
                    {
                        return EVERY_15_MIN_SCHEDULE;
                    }
                    if (timespan.Ticks == new TimeSpan(0, 1, 0, 0).Ticks)
                    {
                        return EVERY_HOUR_SCHEDULE;
                    }
                    return TIMESPAN_SCHEDULE;
                }
            }

            return null;
        }

        /// <summary>
        /// Event counterpart of GetEdittingCalendarContextId. The stored calendar is reused when
        /// its type matches, otherwise a default one is built, and the fixed-span presets always
        /// get a new TimeSpanSchedule.
        /// </summary>
        public string GetEdittingEventCalendarContextId(AbstractUserContext userContext, string eventScheduleId, string calendarType)
        {
            if (string.IsNullOrEmpty(calendarType))
            {
                throw new ArgumentException("CalendarType is null or empty");
            }

            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            EventSchedule es = orm.Fetch(eventScheduleId, false, false);

            JobScheduleCalendar originalSchedule = null;

            switch (calendarType)
            {
                case SPECIFIEDJOB_SCHEDULE:
                    if (es != null && es.Calendar is SpecifiedJobSchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new SpecifiedJobSchedule();
                    }
                    break;
                case DAILY_SCHEDULE:
                    if (es != null && es.Calendar is DailySchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DailySchedule();
                    }
                    break;
                case WEEKLY_SCHEDULE:
                    if (es != null && es.Calendar is WeeklySchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new WeeklySchedule();
                    }
                    break;
                case MONTHLY_SCHEDULE:
                    if (es != null && es.Calendar is MonthlySchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new MonthlySchedule();
                    }
                    break;
                case FIRSTDAYOFMONTH_SCHEDULE:
                    if (es != null && es.Calendar is FirstDayOfMonthSchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new FirstDayOfMonthSchedule();
                    }
                    break;
                case LASTDAYOFMONTH_SCHEDULE:
                    if (es != null && es.Calendar is LastDayOfMonthSchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new LastDayOfMonthSchedule();
                    }
                    break;
                case YEARLY_SCHEDULE:
                    if (es != null && es.Calendar is YearlySchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new YearlySchedule();
                    }
                    break;
                case DYNAMIC_SCHEDULE:
                    if (es != null && es.Calendar is DynamicSchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DynamicSchedule();
                    }
                    break;
                case TIMESPAN_SCHEDULE:
                    if (es != null && es.Calendar is TimeSpanSchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new TimeSpanSchedule();
                    }
                    break;

                case EVERY_5_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 0, 5, 0) };
                    break;
                case EVERY_15_MIN_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 0, 15, 0) };
                    break;
                case EVERY_HOUR_SCHEDULE:
                    originalSchedule = new TimeSpanSchedule() { SpecifiedTimeSpan = new TimeSpan(0, 1, 0, 0) };
                    break;
                case EVERY_DAY_SCHEDULE:
                    if (es != null && es.Calendar is DailySchedule)
                    {
                        originalSchedule = es.Calendar;
                    }
                    else
                    {
                        originalSchedule = new DailySchedule();
                    }
                    break;
            }
            string contextId = null;

            if (originalSchedule != null)
            {
                string uniqueID = System.Guid.NewGuid().ToString();
                if (ContextProviderRegistration.IsRegistered(uniqueID))
                {
                    ContextProviderRegistration.UnregisterProvider(uniqueID);
                }
                ReflectionContextProvider provider = new ReflectionContextProvider(originalSchedule);

                contextId = ContextProviderRegistration.RegisterContext(uniqueID, provider);
            }

            return contextId;
        }

        /// <summary>
        /// Refuses new events, works out the next run from the current RunWhen, stores the event
        /// under userContext, then adds it to or removes it from the queue depending on IsEnabled.
        /// When there is no next run the event is only hidden: unlike UpdateJob, Active is not
        /// cleared and RunWhen keeps its old value.
        /// </summary>
        public void UpdateEvent(AbstractUserContext userContext, EventSchedule eventSchedule)
        {
            if (eventSchedule.IsNew())
            {
                throw new InvalidOperationException("To add a new event AddEventSchedule method should be invoked");
            }

            DateTime? nextRun = eventSchedule.GetInitialRunTime(eventSchedule.RunWhen);
            if (nextRun == null)
            {
                eventSchedule.Hidden = true;
            }
            else
            {
                eventSchedule.RunWhen = nextRun.Value;
            }
            // The context is registered only for the store and queue steps, and unregistered in
            // finally.
            UserContextHolder.Register(userContext);
            try
            {
                ORM<EventSchedule> orm = new ORM<EventSchedule>();
                orm.Store(eventSchedule);

                // Add to the queue.
                if (eventSchedule.IsEnabled)
                {
                    if (eventSchedule.RunWhen != null)
                    {
                        AddEventToQueue(userContext, eventSchedule);
                    }
                }
                else 
                //if user is disabling event remove this from our queue.
                {
                    // A disabled event is removed from the queue by its EventScheduleId.
                    RemoveEventFromQueue(eventSchedule);
                }
            }
            finally
            {
                UserContextHolder.UnRegister(userContext, true);
            }
        }
        /// <summary>
        /// Reads straight from the ORM, not from the entity cache that GetJobs uses.
        /// </summary>
        public EventSchedule GetEventScheduleById(AbstractUserContext userContext, string eventScheduleId)
        {
            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            return orm.Fetch(eventScheduleId, false, false);
        }

        /// <summary>
        /// Callback that RunEvent passes to ThreadJobService. Only the Erroneous state is logged,
        /// with stateData used as the exception attached to the entry.
        /// </summary>
        private static void JobStateChanged(string jobId, JobState newState, object stateData)
        {
            if (newState == JobState.Erroneous)
            {
                if (LogConstants.SCHEDULED_JOBS.IsErrorEnabled)
                {
                    LogConstants.SCHEDULED_JOBS.Info((Exception)stateData, string.Format("Job Id={0} changed state to {1}", jobId, newState));
                }
            }
        }
        /// <summary>
        /// Queues an event only when it is active, this server is the job server, and RunWhen falls
        /// within the next 15 minutes or earlier. For example, at 10:00 an event due at 10:10 gives
        /// 09:55, which is before now, so it is queued; one due at 10:20 gives 10:05 and is not.
        /// Returns whether it was queued.
        /// </summary>
        internal static bool AddEventToQueue(AbstractUserContext userContext, EventSchedule eventSchedule)
        {
            //Only want to add events to the queue from the server.
            if (eventSchedule.Active && JobScheduleWorker.AmIJobServer())
            {
                if (eventSchedule.RunWhen != null && eventSchedule.RunWhen.Value.Subtract(TimeSpan.FromMinutes(15)) < DateUtilities.Now())
                {
                    // Each event gets its own ScheduledEventWorker on the Scheduled Events queue,
                    // due at its RunWhen.
                    ThreadJobService.AddToQueue(eventSchedule.RunWhen.Value, new ScheduledEventWorker(userContext, eventSchedule), "Scheduled Events", null, true);

                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Queues the job's worker for its RunWhen, on this server only when it is the job server.
        /// Without a queue name the job's own queue, else the default job queue, is used.
        /// </summary>
        internal static bool AddJobToQueue(AbstractUserContext userContext, JobSchedule jobSchedule, string queueName)
        {
            if (jobSchedule.Active && JobScheduleLoader.AmIJobServer() && jobSchedule.RunWhen != null)
            {
                ThreadJobService.AddToQueue(jobSchedule.RunWhen.Value, new ScheduledJobWorker(userContext, jobSchedule), queueName ?? jobSchedule.OverrideJobQueueName ?? JobScheduleLoader.JOB_SERVICE_QUEUE, null, true);
                return true;
            }
            return false;
        }

        private void RemoveEventFromQueue(EventSchedule eventSchedule)
        {
            ThreadJobService.RemoveFromQueue(eventSchedule.EventScheduleId);
        }

        /// <summary>
        /// Looks the job up with GetByID and calls ManualRun on it. A null or empty ID throws
        /// ArgumentException, an unknown ID throws EntityNotFoundException carrying the type and
        /// ID, and a job without a ScheduledItem throws LoggedException.
        /// </summary>
        public void RunJobNow(AbstractUserContext userContext, string jobEntityId)
        {
            if (string.IsNullOrEmpty(jobEntityId))
            {
                throw new ArgumentException("jobEntityId cannot be null nor empty", "jobEntityId");
            }

            JobSchedule js = GetByID(userContext, jobEntityId);

            if (js == null)
            {
                throw new EntityNotFoundException(string.Format("JobSchedule '{0}' does not exist", jobEntityId))
                {
                    EntityTypeName = typeof(JobSchedule).FullName,
                    EntityID = jobEntityId
                };
            }

            if (js.ScheduledItem == null)
            {
                throw new LoggedException(string.Format("JobSchedule '{0}' has no Schedule item associated", jobEntityId));
            }

            js.ManualRun();
        }

        /// <summary>
        /// Same checks as RunJobNow, but the event is fetched from the ORM and queued on the
        /// on-demand queue with JobStateChanged as its callback. Unlike AddEventToQueue, it checks
        /// neither Active nor whether this server is the job server.
        /// </summary>
        public void RunEvent(AbstractUserContext userContext, string eventEntityId)
        {
            if (string.IsNullOrEmpty(eventEntityId))
            {
                throw new ArgumentException("eventEntityId cannot be null nor empty", "eventEntityId");
            }
            ORM<EventSchedule> orm = new ORM<EventSchedule>();
            EventSchedule evnt = orm.Fetch(eventEntityId, false, false);

            if (evnt == null)
            {
                throw new EntityNotFoundException(string.Format("Event '{0}' does not exist", eventEntityId))
                {
                    EntityTypeName = typeof(EventSchedule).FullName,
                    EntityID = eventEntityId
                };
            }

            if (evnt.ScheduledItem == null)
            {
                throw new LoggedException(string.Format("Event '{0}' has no Schedule item associated", eventEntityId));
            }

            // Queueing at DateUtilities.Now() makes the worker due at once.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new ScheduledEventWorker(userContext, evnt), ON_DEMAND_QUEUE_NAME, JobStateChanged, true);
        }
    }
}
