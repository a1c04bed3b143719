using System.Linq;
using System.ServiceModel;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Interface to provide specific calenter disabling.
    /// </summary>
    public interface IScheduleable
    {
        /// <summary>
        /// Get schedule types
        /// </summary>
        string[] GetScheduleTypes();

        /// <summary>
        /// Get schedule item
        /// </summary>
        /// <param name="scheduleType">schedule type</param>
        IScheduledItem GetScheduleItem(string scheduleType);
    }

    /// <summary>
    /// An item a job schedule can run; marked writable so its settings can be stored with the
    /// schedule.
    /// </summary>
    [Writable]
    public interface IScheduledItem
    {
        /// <summary>
        ///  Run scheduled item
        /// </summary>
        void RunScheduledItem();

        /// <summary>
        /// Short type name
        /// </summary>
        string ShortTypeName { get; }

        /// <summary>
        /// Is hidden
        /// </summary>
        bool IsHidden { get; }
    }

    /// <summary>
    /// Service contract for defining scheduled job service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IScheduledJobService : IBaseEntityService<JobSchedule>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// Get pending jobs
        /// </summary>
        [OperationContract]
        JobSchedule[] GetPendingJobs();

        /// <summary>
        /// Add job schedule
        /// </summary>
        [OperationContract]
        void AddJobSchedule(AbstractUserContext userContext, JobSchedule jobSchedule);

        /// <summary>
        /// Remove job
        /// </summary>
        [OperationContract]
        void RemoveJob(AbstractUserContext userContext, JobSchedule jobSchedule);

        /// <summary>
        /// Update job
        /// </summary>
        [OperationContract]
        void UpdateJob(AbstractUserContext userContext, JobSchedule jobSchedule);

        /// <summary>
        /// Get jobs
        /// </summary>
        [OperationContract]
        JobSchedule[] GetJobs();

        /// <summary>
        /// Get jobs by scheduled item short type name
        /// </summary>
        [OperationContract]
        JobSchedule[] GetJobsByScheduledItemShortTypeName(AbstractUserContext userContext, string shortTypeName);

        /// <summary>
        /// Disable job
        /// </summary>
        [OperationContract]
        void DisableJob(AbstractUserContext userContext, JobSchedule jobSchedule);

        /// <summary>
        /// Enable job
        /// </summary>
        [OperationContract]
        void EnableJob(AbstractUserContext userContext, JobSchedule jobSchedule);

        /// <summary>
        /// Run job now
        /// </summary>
        [OperationContract]
        void RunJobNow(AbstractUserContext userContext, string jobEntityId);

        /// <summary>
        /// Get schedule job context id
        /// </summary>
        [OperationContract]
        string GetScheduleJobContextId(AbstractUserContext userContext, string shortTypeName);

        /// <summary>
        /// Get schedule jobs names
        /// </summary>
        [OperationContract]
        string[] GetScheduleJobsNames(AbstractUserContext userContext);

        /// <summary>
        /// Get editing schedule job context id
        /// </summary>
        [OperationContract]
        string GetEditingScheduleJobContextId(AbstractUserContext userContext, string jobScheduleId);

        /// <summary>
        /// Get calendar context id
        /// </summary>
        [OperationContract]
        string GetCalendarContextId(AbstractUserContext userContext, string calendarType);

        /// <summary>
        /// Get editing calendar context id
        /// </summary>
        [OperationContract]
        string GetEdittingCalendarContextId(AbstractUserContext userContext, string jobScheduleId, string calendarType);

        /// <summary>
        /// Save schedule job from context id
        /// </summary>
        [OperationContract]
        void SaveScheduleJobFromContextId(AbstractUserContext userContext, string jobContextId, string calendarContextId, string jobName, string jobDescription);

        /// <summary>
        /// Save schedule job respecting job editable
        /// </summary>
        [OperationContract]
        string SaveScheduleJobRespectJobEditable(AbstractUserContext userContext, string jobContextId, bool jobEditable, string calendarContextId, string jobName, string jobDescription);

        /// <summary>
        /// Update schedule job from context id
        /// </summary>
        [OperationContract]
        void UpdateScheduleJobFromContextId(AbstractUserContext userContext, string jobScheduleId, string jobContextId, string calendarContextId, string jobName, string jobDescription);

        /// <summary>
        /// Update schedule job respecting job editable
        /// </summary>
        [OperationContract]
        void UpdateScheduleJobRespectJobEditable(AbstractUserContext userContext, string jobScheduleId, bool jobEditable, string jobContextId, string calendarContextId, string jobName, string jobDescription);

        /// <summary>
        /// Get calendar text
        /// </summary>
        [OperationContract]
        string GetCalendarText(AbstractUserContext userContext, string jobScheduleId);

        /// <summary>
        /// Is schedule job context editable
        /// </summary>
        [OperationContract]
        bool IsScheduleJobContextEditable(AbstractUserContext userContext, string contextId);

        /// <summary>
        /// Add event schedule
        /// </summary>
        [OperationContract]
        void AddEventSchedule(AbstractUserContext userContext, EventSchedule eventSchedule);

        /// <summary>
        /// Get schedule events names
        /// </summary>
        [OperationContract]
        string[] GetScheduleEventsNames(AbstractUserContext userContext);

        /// <summary>
        /// Get schedule event context id
        /// </summary>
        [OperationContract]
        string GetScheduleEventContextId(AbstractUserContext userContext, string shortTypeName);

        /// <summary>
        /// Get editing schedule event context id
        /// </summary>
        [OperationContract]
        string GetEditingScheduleEventContextId(AbstractUserContext userContext, string eventScheduleId);

        /// <summary>
        /// Save schedule event from context id
        /// </summary>
        [OperationContract]
        void SaveScheduleEventFromContextId(AbstractUserContext userContext, string eventContextId, string calendarContextId, string entityName, string description, bool requeueFailedAction, bool createTaskOnJobFailure);

        /// <summary>
        /// Update schedule event from context id
        /// </summary>
        [OperationContract]
        void UpdateScheduleEventFromContextId(AbstractUserContext userContext, string eventScheduleId, string eventContextId, string calendarContextId, string entityName, string description, bool requeueFailedAction, bool createTaskOnJobFailure);

        /// <summary>
        /// Get event calendar text
        /// </summary>
        [OperationContract]
        string GetEventCalendarText(AbstractUserContext userContext, string eventScheduleId);

        /// <summary>
        /// Get editing event calendar context id
        /// </summary>
        [OperationContract]
        string GetEdittingEventCalendarContextId(AbstractUserContext userContext, string eventScheduleId, string calendarType);

        /// <summary>
        /// Run event
        /// </summary>
        [OperationContract]
        void RunEvent(AbstractUserContext userContext, string eventEntityId);

        /// <summary>
        /// Update event
        /// </summary>
        [OperationContract]
        void UpdateEvent(AbstractUserContext userContext, EventSchedule eventSchedule);

        /// <summary>
        /// Get event schedule by id
        /// </summary>
        [OperationContract]
        EventSchedule GetEventScheduleById(AbstractUserContext userContext, string eventScheduleId);
    }
}
