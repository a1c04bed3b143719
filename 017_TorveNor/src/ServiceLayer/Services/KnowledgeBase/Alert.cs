/*
 * Defines a knowledge-base alert that is stored through the ORM and can carry an optional hide
 * window (HideFrom to HideUntil) plus the id of a job schedule tied to it. Name-keyed fast
 * accessors map string keys onto its members and pass anything else to the base class. GetActions
 * builds the actions a user may run from their folder permissions. Set Dates creates or re-arms a
 * hidden one-off schedule on the HideFrom date, Clear Dates empties the window and deactivates
 * that schedule, and BeforeDelete removes the scheduled job. Property setters raise
 * PropertyChanged, and GetValidationIssues checks the order of the two dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    [ORMEntity("alert", OldName = "entity_alert")]
    [DataContract]
    [Exportable]
    [Serializable]
    [Writable]
    public class Alert : KnowledgeBaseItem, IDataAccessorSetFast, IValidationSource, INotifyPropertyChanged
    {
        [ORMField]
        [WritableValue]
        private DateTime? hideFrom;
        [ORMField]
        [WritableValue]
        private DateTime? hideUntil;

        [ORMField]
        [WritableValue]
        private string jobscheduleID;

        
        /// <summary>
        /// Both "JobscheduleId" and "jobscheduleID" write the same backing field, one through the
        /// property and one directly. Values are converted with "as", so a value of the wrong type
        /// is stored as null rather than throwing. A null name and any unmatched name, including
        /// HideFrom and HideUntil, go to the base implementation.
        /// </summary>
        public override bool SetValueFast(string name, object value___UniqueName)
        {
            if (name != null)
            switch(name)
            {
                case "EntityName":
                    this.EntityName = value___UniqueName as string;
                    return true;
                case "EntityDescription":
                    this.EntityDescription = value___UniqueName as string;
                    return true;
                case "JobscheduleId":
                    this.JobscheduleId = value___UniqueName as string;
                    return true;
                case "jobscheduleID":
                    this.jobscheduleID = value___UniqueName as string;
                    return true;
                case "PropertyChanged":
                    this.PropertyChanged = value___UniqueName as PropertyChangedEventHandler;
                    return true;
            }
            return base.SetValueFast(name, value___UniqueName);
        }

        /// <summary>
        /// The result starts as null, and each matched case overwrites it before returning true. A
        /// null or unmatched name is resolved by the base implementation, which supplies both the
        /// result and the return value.
        /// </summary>
        public override bool GetValueFast(string name, out object accessResultValue___UniqueName)
        {
            accessResultValue___UniqueName = null;
            if (name != null)
            switch(name)
            {
                case "jobscheduleID":
                    accessResultValue___UniqueName = this.jobscheduleID;
                    return true;
                case "PropertyChanged":
                    accessResultValue___UniqueName = this.PropertyChanged;
                    return true;
                case "EntityDescription":
                    accessResultValue___UniqueName = this.EntityDescription;
                    return true;
                case "EntityName":
                    accessResultValue___UniqueName = this.EntityName;
                    return true;
                case "JobscheduleId":
                    accessResultValue___UniqueName = this.JobscheduleId;
                    return true;
            }
            return base.GetValueFast(name, out accessResultValue___UniqueName);
        }

        public Alert()
        {

        }

        /// <summary>
        /// The folder id set here is the one GetActions uses to look up the caller's permissions
        /// and the folder that new schedules are placed in.
        /// </summary>
        public Alert(string folderID)
        {
			this.EntityFolderID = folderID;
        }


        [DataMember]
        [PropertyClassification(new string[] { "Alert Information" }, "Name", 0)]
        [RequiredProperty("Name is Required")]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            // Unlike EntityDescription, this setter raises PropertyChanged, so anything bound to
            // the name refreshes when it is edited.
            set
            {
                base.EntityName = value;
                this.OnPropertyChanged("EntityName");
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Alert Information" }, "Description", 1)]
        [RichTextInputEditor]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [PropertyHiddenByValue("KnowledgeBaseItemID", null)]
        [PropertyClassification(new string[] { "Alert Period" }, "Hide From", 0)]
        [DateTimeEditor]
        [RequiredProperty("Hide From is Required")]
        public DateTime? HideFrom
        {
            get
            {
                return this.hideFrom;
            }
            // It also raises a change for HideUntil, because whether HideUntil is valid depends on
            // HideFrom (see GetValidationIssues).
            set
            {
                this.hideFrom = value;
                this.OnPropertyChanged("HideFrom");
                this.OnPropertyChanged("HideUntil");
            }
        }

        [DateTimeEditor]
        [PropertyHiddenByValue("KnowledgeBaseItemID", null)]
        [PropertyClassification(new string[] { "Alert Period" }, "Hide Until", 1)]
        [RequiredProperty("Hide Until is Required")]
        public DateTime? HideUntil
        {
            get
            {
                return this.hideUntil;
            }
            set
            {
                this.hideUntil = value;
                this.OnPropertyChanged("HideUntil");
            }
        }


        [DataMember]
        [PropertyHidden]
        public string JobscheduleId
        {
            get
            {
                return this.jobscheduleID;
            }
            set
            {
                jobscheduleID = value;
            }
        }
        /// <summary>
        /// The job is removed only when a schedule id is stored. The schedule is fetched by that id
        /// and passed straight to RemoveJob under the current user's context.
        /// </summary>
        public override void BeforeDelete()
        {
            base.BeforeDelete();
            ORM<JobSchedule> scheduleRetr = new ORM<JobSchedule>();
            if (!string.IsNullOrEmpty(JobscheduleId))
                ScheduledJobService.Instance.RemoveJob(UserContextHolder.GetCurrent(),  scheduleRetr.Fetch(JobscheduleId, false, false));

        }
        /// <summary>
        /// Permissions are resolved under a system context for this alert's folder and the calling
        /// account. CanEdit adds Edit, plus Set Dates when neither date is set or Clear Dates when
        /// either one is. CanDelete adds both Delete and Move To. For example, a user with CanEdit
        /// but not CanDelete, on an alert with only HideFrom set, gets Edit and Clear Dates.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
			List<BaseActionType> types1 = new List<BaseActionType>();
			FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, userContext.GetAccount().AccountID);
			if ((permission & (FolderPermission.CanEdit)) == FolderPermission.CanEdit)
			{
                types1.Add(new EditObjectAction(typeof (Alert), "Edit Alert", "Edits  Alert", null, "Edit Alert", this, new SetValueDelegate(this.EditAlert)){ RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "SAVE", CancelActionName = null });

                if (!this.HideFrom.HasValue && !this.HideUntil.HasValue)
                {
                    types1.Add(new EditObjectAction(typeof(DateParams), "Set Dates", "Sets Dates", "Set Dates", new DateParams(this.KnowledgeBaseItemID), null, new SetValueDelegate(this.SetDates)){ RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "SAVE", CancelActionName = null });
                }
                else
                {
                    types1.Add(new YesNoAction("Clear Dates", "Clears Dates", new InvokeServiceMethod(this.ClearDates), "Clear Date Range", "Are you sure you want to clear the Dates") { RefreshScope = ActionRefreshScope.OwningFolder});
                }

            }

            if ((permission & (FolderPermission.CanDelete)) == FolderPermission.CanDelete)
            {
                types1.Add(new YesNoAction("Delete", "Deletes Alert", "Manage", new InvokeServiceMethod(this.DeleteAlert), "Delete Alert", "Are you sure you want to delete this alert?"){RefreshScope = ActionRefreshScope.OwningFolder});
            }

            if ((permission & (FolderPermission.CanDelete)) == FolderPermission.CanDelete)
                        {
                            // The lambda ignores its id argument and always moves this alert,
                            // identified by its KnowledgeBaseItemID.
                            types1.Add(new SelectFolderAction("Move To", "Moves to a folder", "Manage", new InvokeServiceParamMethod<string>((context, id, folderId) => FolderService.Instance.MoveToFolder(context, typeof (Alert).FullName, KnowledgeBaseItemID, folderId)), "SYSTEM/KNOWLEDGE BASE") { RefreshScope = ActionRefreshScope.OwningFolder });
            }
                        return types1.ToArray();
        }

        /// <summary>
        /// The edited object is cast back to Alert. A date equal to DateTime.MinValue is stored as
        /// null, so it counts as "no date" for the HasValue check in GetActions.
        /// </summary>
        private void EditAlert(AbstractUserContext usercontext, Object obj)
        {
            Alert alert = (Alert)obj;

            if (alert.HideFrom == DateTime.MinValue)
                    alert.HideFrom = null;

            if (alert.HideUntil == DateTime.MinValue)
                    alert.HideUntil = null;
            
            KnowledgeBaseService.Instance.Save(usercontext, alert);
            
        }

        private void DeleteAlert(AbstractUserContext usercontext, String entityid)
        {
            ORM<Alert> alertRetr = new ORM<Alert>();
            alertRetr.Delete(entityid);
        }

        /// <summary>
        /// A fresh copy is fetched by DateParams.ID, which GetActions sets to KnowledgeBaseItemID.
        /// The store calls are inside the branches that have a HideFrom date, so a call with
        /// HideFrom null does not reach Store.
        /// </summary>
        private void SetDates(AbstractUserContext userContext, Object obj)
        {
            DateParams par = (DateParams)obj;
            ORM<Alert> alertRetr = new ORM<Alert>();
            Alert alert = alertRetr.Fetch(par.ID, false, false);
            alert.HideFrom = par.HideFrom;
            alert.HideUntil = par.HideUntil;
            
            // An existing schedule, such as one left inactive by ClearDates, is reused. Its
            // calendar is replaced with a single date at HideFrom, and it is reactivated and
            // registered again.
            if (!string.IsNullOrEmpty(alert.JobscheduleId) && alert.HideFrom != null)
            {
                SpecifiedJobSchedule spec = new SpecifiedJobSchedule();
                spec.SpecifiedDate = alert.HideFrom.Value;
                JobSchedule schedule1 = ScheduledJobService.Instance.GetByID(userContext, alert.jobscheduleID);
                schedule1.Calendar = spec;
                schedule1.Active = true;
                ScheduledJobService.Instance.AddJobSchedule(userContext, schedule1);
                alertRetr.Store(alert);

            } 
            else 
            {
                // With no stored schedule id, a new hidden schedule gets a sequential GUID id and
                // a name built from this alert's name. For example, "Outage" becomes
                // "OutageJobSchedule". Its KnowledgeBaseJob carries both the alert id and the
                // schedule id, and the schedule id is written back to the alert before storing.
                JobSchedule schedule = new JobSchedule();
                if (alert.HideFrom != null)
                {
                    SpecifiedJobSchedule spec = new SpecifiedJobSchedule();
                    spec.SpecifiedDate = (DateTime)alert.HideFrom;
                    schedule.JobScheduleID = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();
                    schedule.Calendar = spec;
                    schedule.EntityName = string.Format("{0}{1}", EntityName, "JobSchedule");
                    schedule.EntityFolderID = this.EntityFolderID;
                    schedule.Hidden = true;
                    schedule.ScheduledItem = new KnowledgeBaseJob(alert.KnowledgeBaseItemID, schedule.JobScheduleID);
                    ScheduledJobService.Instance.AddJobSchedule(userContext, schedule);
                    alert.JobscheduleId = schedule.JobScheduleID;
                    alertRetr.Store(alert);

                }
            }
                
        }

		/// <summary>
		/// Clears both dates and resets Hidden so the alert shows again, and stores the alert
		/// before the schedule is touched. The schedule is deactivated rather than removed, so its
		/// id stays on the alert and a later SetDates reuses it. If no schedule is found, the
		/// method returns after the alert is stored.
		/// </summary>
		private void ClearDates(AbstractUserContext userContext, String entityid)
		{
            ORM<Alert> alertRetr = new ORM<Alert>();
            Alert alert = alertRetr.Fetch(entityid, false, false);

			alert.HideFrom = null;
			alert.HideUntil = null;
			alert.Hidden = false;
            alertRetr.Store(alert);
            
            JobSchedule schedule = ScheduledJobService.Instance.GetByID(userContext, alert.jobscheduleID);

			if (schedule == null)
				return;
			schedule.Active = false;
            ScheduledJobService.Instance.Save(userContext, schedule);
		}

        /// <summary>
        /// An issue is raised only when both dates are set and HideFrom is strictly later. For
        /// example, From 10:00 and Until 09:00 gives a fatal issue attached to HideUntil, while
        /// equal times pass. A missing date adds no issue here.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            DateTime? hidedate = HideFrom;
            DateTime? unhidedate = HideUntil;

            if (hidedate != null &&  unhidedate != null && hidedate > unhidedate)
            {
                issues.Add(new ValidationIssue(this, "Hide Until DateTime cannot be Less than Hide From", null, BreakLevel.Fatal, "HideUntil"));
            }

            return issues.ToArray();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check covers the case where nothing has subscribed to PropertyChanged.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
