/*
 * Defines a system folder that holds scheduled job entities. It decides which create actions the
 * folder offers, which reports and view pages it shows, and how form input becomes a saved job
 * schedule. GetFolderActions offers five create actions, but only to portal administrators or to
 * accounts whose effective folder permission includes CanAdd. Three of these actions pair a
 * provider-building method with an edit callback. Each builder puts a data object into a
 * CompositeContextProvider under SCHEDULING_JOBDATA. The matching callback reads it back by that
 * key, turns it into a JobSchedule filed under FOLDER_ID, attaches an optional "Calendar
 * Information" calendar and saves it through ScheduledJobService for the current user.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Folder behaviour for the scheduled jobs system folder. It carries no instance state: every
    /// action, report and page list is built fresh on each call, and each edit callback works only
    /// on the provider it is handed.
    /// </summary>
    public class ScheduledJobsFolder : SystemFolderBehavior
    {

        /// <summary>
        /// Every JobSchedule built in this class sets EntityFolderID to this value, so all jobs
        /// created through these actions land in this folder.
        /// </summary>
        public const string FOLDER_ID = "SCHEDULED JOBS";
        public const string FOLDER_NAME = "Scheduled Jobs";
        public const string FOLDER_DESCRIPTION = "Contains Job Entities";
        /// <summary>
        /// The key under which each builder registers its job data object and under which the
        /// matching edit callback looks it up. If a builder and its callback used different keys,
        /// the lookup would not find the data object and the cast in the callback would fail.
        /// </summary>
        public const string SCHEDULING_JOBDATA = "Scheduled Job Info";

        public override FolderPermissionBehavior PermissionBehavior
        {
            get { return FolderPermissionBehavior.InheritPermissions; }
        }

        public override bool CanBeRecent => true;

        /// <summary>
        /// Starts from the base actions and appends the job-creation actions only when the caller
        /// may add entities here. Callers without that right get the base actions unchanged, or an
        /// empty array when the base returns null.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base may return null. The empty-array fallback keeps the List constructor from
            // throwing ArgumentNullException.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            Account acocunt = UserContextHolder.GetCurrent().GetAccount();

            // A non-null rights object for PortalAdministratorModuleRight is what marks the
            // account as an administrator.
            bool isAdmin = acocunt.GetUserRights<PortalAdministratorModuleRight>() != null;
            // The lookup runs under a SystemUserContext, but for the calling account's id. The
            // result is therefore that account's effective rights on this folder, not whatever the
            // caller's own context could read.
            FolderPermission perm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, acocunt.AccountID);

            // CanAdd is a flag inside a bit mask. For example, if perm holds CanAdd together with
            // other flags, masking leaves exactly CanAdd and the test passes; if CanAdd is absent,
            // masking gives zero and the test fails. Administrators pass without the flag.
            if (isAdmin || (FolderPermission.CanAdd == (FolderPermission.CanAdd & perm)))
            {
                // The provider is built now, with empty job data. The edit callback receives that
                // same provider when the user presses SAVE, and it is the callback that creates
                // and stores the schedule. A null CancelActionName gives this action no named
                // cancel step.
                actions.Add(
                    new EditProviderAction("New Scheduled Flow",
                                                "Create New Scheduled Flow",
                                                null,
                                                GetRunFlowJobProvider(FOLDER_ID),
                                                EditRunFlowJobObject,
                                                null)
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null,
                        DisplayType = ActionDisplayType.Primary
                    });
                // Same pattern as the flow action: the AD sync data object is built now and read
                // back by EditActiveDirectoryJobObject on save.
                actions.Add(
                    new EditProviderAction("New AD Sync Job",
                                                "Create AD Sync Job",
                                                null,
                                                GetActiveDirectorySyncJobProvider(),
                                                EditActiveDirectoryJobObject,
                                                null)
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null,
                        DisplayType = ActionDisplayType.Primary
                    });
                // Pairs the email-response provider builder with its callback. It shows as a
                // secondary action, unlike the two primary ones above.
                actions.Add(
                    new EditProviderAction("New Email Workflow Response Job",
                                                "Create Job that monitors an email box and replies to workflow activities via email",
                                                null,
                                                GetEmailResponseJobData(FOLDER_ID),
                                                EditEmailResponseJobObject,
                                                null)
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null,
                        DisplayType = ActionDisplayType.Secondary
                    });
                // Unlike the provider-based actions, this one names only an entity type, so no
                // callback in this class runs when the entity is added.
                actions.Add(
                    new AddEntityAction(typeof(StartupScheduledJob),
                                                "Add Startup Job",
                                                null,
                                                "Add Startup Job")
                    {
                        DisplayType = ActionDisplayType.Secondary
                    });
                // Adds interval jobs in the same type-based way as startup jobs.
                actions.Add(
                    new AddEntityAction(typeof(IntervalScheduleJob),
                                                "Add Interval Job",
                                                null,
                                                "Add Interval Job")
                    {
                        DisplayType = ActionDisplayType.Secondary
                    });

            }

            // The base actions come first, followed by the five job actions in the order added.
            return actions.ToArray();
        }


        /// <summary>
        /// Three fixed reports, shown in the order given by Order 0, 1 and 2. The first one is
        /// labelled with the folder name.
        /// </summary>
        public override DefaultFolderReport[] GetFolderReports(Folder.Folder f)
        {
            return new DefaultFolderReport[]{
                new DefaultFolderReport()
                {
                    Order = 0,
                    ReportId = "8438a63c-9bfb-4045-b108-d8f29810e04b",
                    ReportName=FOLDER_NAME                },

                new DefaultFolderReport()
                {
                    Order = 1,
                    ReportId = "b79a9088-2fcc-40b3-9e9b-3ff7add476ec",
                    ReportName = "Scheduled Job Log"
                },
                new DefaultFolderReport()
                {
                    Order = 2,
                    ReportId = "4bd89ffb-7c9e-4805-93a0-2013b0319936",
                    ReportName = "Scheduled Jobs [Include Hidden]"
                }
            };
        }


        #region CleanupAssignmentsScheduledJob

        /// <summary>
        /// Reads the clean-up data object from the composite provider, builds the schedule from it,
        /// applies the optional calendar and saves it. If the entry under SCHEDULING_JOBDATA is not
        /// a ReflectionContextProvider wrapping CallCleanUpAssignmentsData, the casts throw
        /// InvalidCastException.
        /// </summary>
        private void EditCleanupAssignmentsJobObject(IContextProvider sender)
        {
            CompositeContextProvider provider = (CompositeContextProvider)sender;
            CallCleanUpAssignmentsData data = (CallCleanUpAssignmentsData)((ReflectionContextProvider)provider.GetProvider(SCHEDULING_JOBDATA)).Target;


            JobSchedule schedule = GetRunCallCleanupAssignmentsJobSchedule(data);
            ReflectionContextProvider calendarData = (ReflectionContextProvider)provider.GetProvider("Calendar Information");
            // The calendar is optional. When no "Calendar Information" provider is present, the
            // schedule keeps whatever Calendar value a new JobSchedule starts with.
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }


            // The schedule is stored under the current user's context, while the calendar and job
            // settings come from the provider.
            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }
        /// <summary>
        /// Copies the clean-up settings into the job and the failure and startup flags onto the
        /// schedule. The name embeds OlderThan's string form: if OlderThan formats as 30, the
        /// entity is named "Clean Up Assignment Older Than 30".
        /// </summary>
        private JobSchedule GetRunCallCleanupAssignmentsJobSchedule(CallCleanUpAssignmentsData data)
        {
            return new JobSchedule()
            {
                ScheduledItem = new CleanUpAssignmentsJob(data.OlderThan, data.ToBeDoneAfter, data.Folder),
                EntityFolderID = FOLDER_ID,
                RequeueFailedActions = data.RequeueFailedAction,
                CreateTaskOnJobFailure = data.CreateTaskOnJobFailure,
                EntityName = $"Clean Up Assignment Older Than {data.OlderThan}",
                EntityDescription = "Clean Up Assignment scheduled job",
                RunJobOnStartup = data.RunJobOnStartup
            };
        }

        #endregion

        #region URLScheduledJob

        /// <summary>
        /// The composite provider is passed into CallURLData's constructor, so the data object
        /// holds a reference to the same provider it is registered in.
        /// </summary>
        private IContextProvider GetURLJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new CallURLData(provider)));

            return provider;
        }

        /// <summary>
        /// Same flow as the other callbacks: fetch the URL data by the shared key, build the
        /// schedule, apply the optional calendar, then save.
        /// </summary>
        private void EditURLJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            CallURLData urlData = (CallURLData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetURLJobSchedule(urlData);

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        /// <summary>
        /// The URL doubles as the entity name, so two URL jobs for the same address get the same
        /// name.
        /// </summary>
        private JobSchedule GetURLJobSchedule(CallURLData urlData)
        {
            return new JobSchedule()
            {
                ScheduledItem = new CallURLJob(urlData.Url),
                EntityFolderID = FOLDER_ID,
                RequeueFailedActions = urlData.RequeueFailedAction,
                CreateTaskOnJobFailure = urlData.CreateTaskOnJobFailure,
                EntityName = urlData.Url,
                EntityDescription = "URL scheduled job",
                RunJobOnStartup = urlData.RunJobOnStartup
            };
        }

        #endregion

        #region MethodScheduledJob

        /// <summary>
        /// Registers a CallMethodData that is given the composite provider it sits in.
        /// </summary>
        private IContextProvider GetMethodJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new CallMethodData(provider)));

            return provider;
        }

        /// <summary>
        /// Fetches both providers before building the schedule. A missing calendar provider is
        /// tolerated, but a missing or mistyped job data provider makes the cast or the Target
        /// access fail.
        /// </summary>
        private void EditMethodJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            ReflectionContextProvider methodProvider = (ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA);
            ReflectionContextProvider calendarProvider = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            CallMethodData methodData = (CallMethodData)methodProvider.Target;

            JobSchedule schedule = GetMethodJobSchedule(methodData);

            // Set the Calendar
            if (calendarProvider != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarProvider.Target;
                schedule.Calendar = cal;
            }

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        /// <summary>
        /// The job is identified by class and method name, and only the method name becomes the
        /// entity name.
        /// </summary>
        private JobSchedule GetMethodJobSchedule(CallMethodData methodData)
        {
            return new JobSchedule()
            {
                ScheduledItem = new CallMethodJob(methodData.ClassName, methodData.MethodName),
                EntityFolderID = FOLDER_ID,
                EntityName = methodData.MethodName,
                RequeueFailedActions = methodData.RequeueFailedAction,
                CreateTaskOnJobFailure = methodData.CreateTaskOnJobFailure,
                EntityDescription = "Method scheduled job",
                RunJobOnStartup = methodData.RunJobOnStartup
            };
        }

        #endregion

        #region RunFlowScheduledJob

        /// <summary>
        /// The flow provider carries a second, "Advanced" section besides the job data: a
        /// dictionary holding one optional field, which starts as an empty string.
        /// </summary>
        private IContextProvider GetRunFlowJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new CallFlowData(provider)));

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // This key string must match the one EditRunFlowJobObject checks and reads, or the
            // override is silently ignored.
            dictionary.Add("Override Job Queue Name", string.Empty);
            provider.AddProvider("Advanced", new DictionaryContextProvider(dictionary));

            return provider;
        }

        /// <summary>
        /// The flow callback adds one step to the common pattern: after the calendar, it copies the
        /// optional queue override from the "Advanced" dictionary onto the schedule.
        /// </summary>
        private void EditRunFlowJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            ReflectionContextProvider calendarProvider = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            // Cast without a null check. This relies on the provider having been built by
            // GetRunFlowJobProvider, which always registers "Advanced".
            DictionaryContextProvider advancedProvider = (DictionaryContextProvider)cProvider.GetProvider("Advanced");

            CallFlowData flowData = (CallFlowData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetRunFlowJobSchedule(flowData);

            // Set the Calendar
            if (calendarProvider != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarProvider.Target;
                schedule.Calendar = cal;
            }

            // Set advanced data
            if (advancedProvider.Values.ContainsKey("Override Job Queue Name"))
            {
                // FirstOrDefault scans the pairs for the key. The ContainsKey guard above ensures
                // a match exists, so the value read here is the real entry.
                string jobQueueName = advancedProvider.Values.FirstOrDefault(x => x.Key == "Override Job Queue Name").Value;
                // Blank input is normalised to null. A field left as "" gives OverrideJobQueueName
                // = null, while "Reports" gives OverrideJobQueueName = "Reports".
                if (string.IsNullOrEmpty(jobQueueName))
                {
                    schedule.OverrideJobQueueName = null;
                }
                else
                {
                    schedule.OverrideJobQueueName = jobQueueName;
                }
            }


            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }
        /// <summary>
        /// This is the only schedule builder here that also sets ScheduleBaseDate, UseEndBoundary
        /// and EndBoundary, all taken straight from the flow data. The entity name is the
        /// user-supplied JobName.
        /// </summary>
        private JobSchedule GetRunFlowJobSchedule(CallFlowData flowData)
        {
            return new JobSchedule()
            {
                ScheduledItem = new RunFlowJob(flowData.FlowID, flowData.IsSync, flowData.FlowInputData),
                EntityFolderID = FOLDER_ID,
                EntityName = flowData.JobName,
                RequeueFailedActions = flowData.RequeueFailedAction,
                CreateTaskOnJobFailure = flowData.CreateTaskOnJobFailure,
                EntityDescription = "RunFlow scheduled job",
                RunJobOnStartup = flowData.RunJobOnStartup,
                ScheduleBaseDate = flowData.ScheduleBaseDate,
                UseEndBoundary = flowData.UseEndBoundary,
                EndBoundary = flowData.EndBoundary
            };
        }

        #endregion

        #region CommandScheduledJob

        /// <summary>
        /// Registers a CallCommandData that is given its own composite provider.
        /// </summary>
        private IContextProvider GetCommandJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new CallCommandData(provider)));

            return provider;
        }

        /// <summary>
        /// Fetches the command data by the shared key, builds the schedule, applies the optional
        /// calendar, then saves.
        /// </summary>
        private void EditCommandJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            CallCommandData commandData = (CallCommandData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetCommandJobSchedule(commandData);

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        /// <summary>
        /// The command line and its arguments go to the job separately. Only the command line
        /// becomes the entity name.
        /// </summary>
        private JobSchedule GetCommandJobSchedule(CallCommandData commandData)
        {
            return new JobSchedule()
            {
                ScheduledItem = new InvokeCommandLineCommandJob(commandData.Commandline, commandData.Commandlineargs),
                EntityFolderID = FOLDER_ID,
                EntityName = commandData.Commandline,
                RequeueFailedActions = commandData.RequeueFailedAction,
                CreateTaskOnJobFailure = commandData.CreateTaskOnJobFailure,
                EntityDescription = "Command scheduled job",
                RunJobOnStartup = commandData.RunJobOnStartup
            };
        }

        #endregion

        #region SendEmailScheduledJob

        /// <summary>
        /// Registers a CallEmailData that is given its own composite provider.
        /// </summary>
        private IContextProvider GetSendEmailJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new CallEmailData(provider)));

            return provider;
        }

        /// <summary>
        /// Same callback pattern: email data by key, schedule, optional calendar, save.
        /// </summary>
        private void EditSendEmailJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            CallEmailData sendemailData = (CallEmailData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetSendEmailJobSchedule(sendemailData);

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        /// <summary>
        /// The recipient string is used as the entity name, and all four mail fields are passed to
        /// the job in order.
        /// </summary>
        private JobSchedule GetSendEmailJobSchedule(CallEmailData sendemailData)
        {
            return new JobSchedule()
            {
                ScheduledItem = new SendEmailJob(sendemailData.EmailTo, sendemailData.EmailFrom, sendemailData.EmailSubject, sendemailData.EmailBody),
                EntityFolderID = FOLDER_ID,
                EntityName = sendemailData.EmailTo,
                RequeueFailedActions = sendemailData.RequeueFailedAction,
                CreateTaskOnJobFailure = sendemailData.CreateTaskOnJobFailure,
                EntityDescription = "SendEmail scheduled job",
                RunJobOnStartup = sendemailData.RunJobOnStartup
            };
        }

        #endregion

        #region EmailResponseScheduledJob

        /// <summary>
        /// This overload takes a folder id string and returns a provider. The two-argument overload
        /// below returns a schedule, and overload resolution picks between them by argument types.
        /// </summary>
        private IContextProvider GetEmailResponseJobData(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new EmailResponseData(provider)));

            return provider;
        }

        /// <summary>
        /// Builds the email-response schedule through the two-argument overload, applies the
        /// optional calendar and saves. The current user context is fetched twice, once for
        /// building and once for saving.
        /// </summary>
        private void EditEmailResponseJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            EmailResponseData data = (EmailResponseData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetEmailResponseJobData(UserContextHolder.GetCurrent(), data);

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }


            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }


        /// <summary>
        /// Passes the mailbox connection settings to EmailResponseJob in constructor order.
        /// OverridePort and Port are passed together, and the entity name is the user-supplied
        /// JobName.
        /// </summary>
        private JobSchedule GetEmailResponseJobData(AbstractUserContext userContext, EmailResponseData emailResponseData)
        {
            JobSchedule retVal = new JobSchedule()
            {
                ScheduledItem = new EmailResponseJob(
                                emailResponseData.MailType,
                                emailResponseData.MailServerName,
                                emailResponseData.UserId,
                                emailResponseData.Password,
                                emailResponseData.OverridePort,
                                emailResponseData.Port,
                                emailResponseData.Ssl
                    ),
                RequeueFailedActions = emailResponseData.RequeueFailedAction,
                CreateTaskOnJobFailure = emailResponseData.CreateTaskOnJobFailure,
                EntityFolderID = FOLDER_ID,
                EntityName = emailResponseData.JobName,
                EntityDescription = "Send Report Scheduled Job",
                RunJobOnStartup = emailResponseData.RunJobOnStartup
            };

            return retVal;
        }

        #endregion

        #region SendReportScheduledJob

        /// <summary>
        /// Registers a SendReportData that is given its own composite provider.
        /// </summary>
        private IContextProvider GetSendReportJobProvider(string folderId)
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new SendReportData(provider)));

            return provider;
        }

        /// <summary>
        /// Any exception from the schedule builder propagates before AddJobSchedule runs, so a
        /// rejected report id leaves nothing saved.
        /// </summary>
        private void EditSendReportJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            SendReportData reportData = (SendReportData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = GetSendReportJobSchedule(UserContextHolder.GetCurrent(), reportData);

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        /// <summary>
        /// Builds the report job, then validates the report id before filling in the name,
        /// description and startup flag. Validation first rejects a null id, then an id that
        /// ConfigurationStorageService cannot find.
        /// </summary>
        private JobSchedule GetSendReportJobSchedule(AbstractUserContext userContext, SendReportData reportData)
        {
            JobSchedule retVal = new JobSchedule()
            {
                ScheduledItem = new SendReportJob(reportData.Accounts, reportData.Groups, reportData.ReportId),
                RequeueFailedActions = reportData.RequeueFailedAction,
                CreateTaskOnJobFailure = reportData.CreateTaskOnJobFailure,
                EntityFolderID = FOLDER_ID
            };

            // This check runs before the storage lookup below, so the lookup is never called with
            // a null id.
            if(reportData.ReportId == null)
            {
                throw new LoggedException("SendReportData.ReportId cannot be null");
            }

            // The lookup uses the caller's context, and a null result means the report is treated
            // as missing.
            if (ConfigurationStorageService.GetInternal(userContext, reportData.ReportId, false) == null)
            {
                throw new LoggedException($"Report {reportData.ReportId} does not exist");
            }

            // These fields are set only after both checks pass.
            retVal.EntityName = reportData.JobName;
            retVal.EntityDescription = "Send Report Scheduled Job";
            retVal.RunJobOnStartup = reportData.RunJobOnStartup;

            return retVal;
        }

        #endregion

        #region ActiveDirectorySyncScheduledJob

        /// <summary>
        /// Unlike the other builders, this one takes no folder id. It registers an
        /// ActiveDirectorySyncData that is given its own composite provider.
        /// </summary>
        private IContextProvider GetActiveDirectorySyncJobProvider()
        {
            CompositeContextProvider provider = new CompositeContextProvider();

            provider.AddProvider(SCHEDULING_JOBDATA, new ReflectionContextProvider(new ActiveDirectorySyncData(provider)));

            return provider;
        }

        /// <summary>
        /// Builds the schedule inline rather than through a separate builder method, then applies
        /// the optional calendar and saves.
        /// </summary>
        private void EditActiveDirectoryJobObject(IContextProvider provider)
        {
            CompositeContextProvider cProvider = (CompositeContextProvider)provider;
            ActiveDirectorySyncData data = (ActiveDirectorySyncData)((ReflectionContextProvider)cProvider.GetProvider(SCHEDULING_JOBDATA)).Target;

            JobSchedule schedule = new JobSchedule();
            // The sync job takes a single domain plus the AllDomains flag, both copied from the
            // form data.
            schedule.ScheduledItem = new ActiveDirectorySyncJob(data.Domain, data.AllDomains);
            schedule.EntityFolderID = FOLDER_ID;
            schedule.EntityName = data.JobName;
            schedule.EntityDescription = "Active Directory Scheduled job";
            schedule.RequeueFailedActions = data.RequeueFailedAction;
            schedule.CreateTaskOnJobFailure = data.CreateTaskOnJobFailure;

            // Set the Calendar
            ReflectionContextProvider calendarData = (ReflectionContextProvider)cProvider.GetProvider("Calendar Information");
            if (calendarData != null)
            {
                JobScheduleCalendar cal = (JobScheduleCalendar)calendarData.Target;
                schedule.Calendar = cal;
            }

            // Set after the calendar. These two assignments touch different properties, so their
            // order makes no difference.
            schedule.RunJobOnStartup = data.RunJobOnStartup;

            ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), schedule);
        }

        #endregion


        /// <summary>
        /// Any entity in this folder may be removed, whatever its type or state.
        /// </summary>
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        /// <summary>
        /// Returning false keeps this folder from being unset.
        /// </summary>
        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// Adds a warning to the folder view when the application clock and the SQL Server clock
        /// disagree, since schedules are computed against time.
        /// </summary>
        public override DataPair[] GetAdditionalFolderViewData(Folder.Folder f)
        {
            // The base data is copied first, so the warning, when present, comes after it.
            List<DataPair> retVal = new List<DataPair>(base.GetAdditionalFolderViewData(f));


            // The clock comparison is read from SQLDatetimeController. When the two clocks agree,
            // no extra entry is added.
            if (!SQLDatetimeController.IsAppTimeEqualToDBTime)
            {
                retVal.Add(new DataPair("ErrorMessage", "Warning! The SQL Server time is not in sync with the application server. Scheduled jobs may run at unexpected times."));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Three fixed portal pages, all with order 0, each offering the Silverlight, Html and
        /// HtmlWithSilverlight display types. The first page is labelled with the folder name.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            return new ViewPageData[]{
                new SilverlightPortalPage(FOLDER_NAME, 0, null, "4f17cb2f-a30f-40a9-9070-5b21a4f26dab", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight),
                new SilverlightPortalPage("Interval Jobs", 0, null, "58432572-8cd2-11e7-aad6-a434d9a1cdb7", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight),
                new SilverlightPortalPage("Startup Jobs", 0, null, "8b426a0b-8cd2-11e7-aad6-a434d9a1cdb7", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight)
            };
        }
    }
}
