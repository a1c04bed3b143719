/*
 * Stores a scheduled event as a persisted entity that is fixed to the "EVENTS" folder. The entity
 * holds the event's scheduled item as serialized bytes, a link to a calendar, and options for runs
 * and failures. GetActions builds the menu of actions a user may take, based on their admin rights
 * or folder permission and on the event's Hidden, IsEnabled and ScheduledItem values. RunTarget
 * runs the item and saves the Running, Success or Failed state through SetState. It then returns
 * the next run time from the calendar or from the requeue delay. The import hooks clear runWhen.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.FolderUserActions;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler.Heartbeat;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Events
{
	[ORMEntity]
	[DataContract]
	[Writable]
	[Exportable]
	[RestrictEntityFolder("EVENTS")]
	public class EventSchedule : AbstractFolderEntity, IImportable, IManualArchiveEntity, IArchivedEntity, ILogicalDeleteEntity
	{
		/// <summary>
		/// Shared by RunTarget and CreateEventFailureErrorAssignment.
		/// </summary>
		Log log = new Log(typeof(EventSchedule));
		/// <summary>
		/// State strings are written by SetState during RunTarget, and directly by the enable and
		/// disable actions.
		/// </summary>
		const string STATE_SUCCESS = "Success";
		const string STATE_FAILED = "Failed";
		const string STATE_RUNNING = "Running";
		const string STATE_DISABLED = "Disabled";
		const string STATE_ENABLED = "Enabled";

		[WritableValue]
		[ORMPrimaryKeyField("event_schedule_id")]
		string eventScheduleId = null;
		[DataMember]
		[PropertyHidden]
		public string EventScheduleId
		{
			get
			{
				return eventScheduleId;
			}
			set
			{
				eventScheduleId = value;
			}
		}

		[WritableValue]
		[ORMField]
		byte[] scheduledItemData = null;
		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public byte[] ScheduledItemData
		{
			get
			{
				return scheduledItemData;
			}
			set
			{
				scheduledItemData = value;
			}
		}

		/// <summary>
		/// The getter always returns "EVENTS", and the setter ignores its value and writes "EVENTS"
		/// to the base. The folder therefore cannot change, and GetActions uses it to look up
		/// folder permission.
		/// </summary>
		public string EntityFolderID
		{
			get
			{
				return "EVENTS";
			}
			set
			{
				base.EntityFolderID = "EVENTS";
			}
		}

		/// <summary>
		/// In-memory cache of the deserialized item, not stored by the ORM and filled lazily by
		/// ScheduledItem.
		/// </summary>
		ScheduledJob.IScheduledItem scheduledItem = null;
		[WritableValue]
		[ORMField]
		DateTime scheduleBaseDate = DateUtilities.Now();
		[WritableValue]
		[ORMField]
		bool active = true;
		[WritableValue]
		[ORMField]
		DateTime? runWhen = null;
		[WritableValue]
		[ORMField]
		DateTime? endBoundary = null;
		[WritableValue]
		[ORMField]
		bool useEndBoundary = false;
		/// <summary>
		/// Stored through EnumFieldConverter.
		/// </summary>
		[WritableValue]
		[ORMField(typeof(EnumFieldConverter))]
		NoAdditionalScheduleAction actionOnInactive;
		[WritableValue]
		[ORMField]
		bool requeueFailedActions = true;
		[WritableValue]
		[ORMField]
		bool createTaskOnEventFailure = false;
		/// <summary>
		/// RunTarget adds this to the current time when it requeues a failed run. With the default
		/// of 30, a failure at 10:00 is retried at 10:30.
		/// </summary>
		[WritableValue]
		[ORMField]
		int requeueDelayInMins = 30;
		[WritableValue]
		[ORMField]
		bool isEnabled = true;
		/// <summary>
		/// RunTarget copies this into the item when the item's own flow id is blank. GetActions
		/// offers it as an edit-flow action, and DeleteScheduledEvent deletes the configuration
		/// with this id.
		/// </summary>
		[WritableValue]
		[ORMField]
		string flowId = null;

		[WritableValue]
		[PropertyClassification(new string[] { "Calendar Info" })]
		public JobScheduleCalendar Calendar
		{
			get
			{
				return this.calendar.Value;
			}
			set
			{
				this.calendar.Value = value;
			}
		}
		/// <summary>
		/// The relationship is keyed by job_schedule_calendar_id, and Calendar reads and writes its
		/// Value.
		/// </summary>
		ORMRelationship<JobScheduleCalendar> calendar = new ORMRelationship<JobScheduleCalendar>("job_schedule_calendar_id", ORMRelationshipType.KeyContained, true);

		[PropertyClassification(new string[] { "Event Info" })]
		public ScheduledJob.IScheduledItem ScheduledItem
		{
			get
			{
				// Deserializes only when the cache is empty and bytes exist. Later changes to the
				// returned object reach scheduledItemData only if the setter is called again,
				// which is why RunTarget reassigns it.
				if (scheduledItem == null && scheduledItemData != null)
				{
					scheduledItem = ObjectGraphSerializer.Deserialize<ScheduledJob.IScheduledItem>(scheduledItemData, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
				}
				return scheduledItem;
			}
			set
			{
				// Reserializes at once so the stored bytes match the object; null clears both.
				scheduledItem = value;
				if (scheduledItem != null)
					scheduledItemData = ObjectGraphSerializer.Serialize(scheduledItem);
				else
					scheduledItemData = null;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" }, "Start date", 0)]
		public DateTime ScheduleBaseDate
		{
			get
			{
				return scheduleBaseDate;
			}
			set
			{
				scheduleBaseDate = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				active = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public NoAdditionalScheduleAction ActionOnInactive
		{
			get
			{
				return actionOnInactive;
			}
			set
			{
				actionOnInactive = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public bool RequeueFailedActions
		{
			get
			{
				return requeueFailedActions;
			}
			set
			{
				requeueFailedActions = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public bool CreateTaskOnEventFailure
		{
			get
			{
				return createTaskOnEventFailure;
			}
			set
			{
				createTaskOnEventFailure = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public int RequeueDelayInMins
		{
			get
			{
				return requeueDelayInMins;
			}
			set
			{
				requeueDelayInMins = value;
			}
		}

		[DataMember]
		[PropertyHidden]
		public DateTime? RunWhen
		{
			get
			{
				return runWhen;
			}
			set
			{
				runWhen = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" }, "Specify expiration", 1)]
		public bool UseEndBoundary
		{
			get
			{
				return useEndBoundary;
			}
			set
			{
				useEndBoundary = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" }, "Expire", 2)]
		[PropertyHiddenByValue("UseEndBoundary", true, true)]
		public DateTime? EndBoundary
		{
			get
			{
				return endBoundary;
			}
			set
			{
				endBoundary = value;
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { "Event properties" })]
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}

		[DataMember]
		[PropertyHidden]
		public string FlowId
		{
			get
			{
				return flowId;
			}
			set
			{
				flowId = value;
			}
		}

		public override ServiceLayer.Actions.BaseActionType[] GetActions(ServiceLayer.Utilities.AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			Account acct = userContext.GetAccount();

			// The user counts as admin when GetUserRights returns a non-null right.
			bool hasAdmin = acct.GetUserRights<PortalAdministratorModuleRight>() is not null;
			// Uses a system context so the permission lookup is not limited by the caller's own
			// rights. The result is then tested as a bit mask.
			FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new ServiceLayer.Utilities.SystemUserContext(), EntityFolderID, acct.AccountID);

			// Users with neither right get an empty array.
			if (hasAdmin || ((FolderPermission.CanAdministrate & folderPermission) == FolderPermission.CanAdministrate))
			{
				actions.Add(new YesNoAction("Delete Event", "Delete the current event",
					new InvokeServiceMethod(DeleteScheduledEvent), "Delete Event",
					$"Are you sure you want to delete the event {EntityName ?? ""}?"));
				// re-open
				if (Hidden)
					actions.Add(new ConfirmAction("Re-Open", "Re-Open the Event",
						new InvokeServiceMethod((usercontext, entityid) =>
						{
							// reset
							this.Hidden = false;
							// Re-opening clears Hidden but leaves the event disabled, so it must
							// be enabled as a separate step before it can run.
							this.IsEnabled = false;
							// save
							ScheduledJobService.Instance.AddEventSchedule(usercontext, this);
						}),
						"Re-Open Event" + EntityName,
						$"Are you sure you want to re-open the event {EntityName ?? ""}?",
						"Yes", "No"
						));
				else
				{
					// Runs a folder flow with a fixed id and refreshes only this entity.
					RunFolderFlowAction action = new RunFolderFlowAction("Edit Event", "Edit Event", null, "524c0b60-2267-4f29-b4b9-922e242644d8")
					{
						RefreshScope = ActionRefreshScope.Self,
					};

					actions.Add(action);

					if (!String.IsNullOrEmpty(flowId))
					{
						actions.Add(new EditFlowAction(flowId));
					}

					// Run is offered only when an item exists. A disabled event gets a message
					// action instead of a runnable one.
					if (ScheduledItem != null)
					{
						if (IsEnabled)
						{
							actions.Add(new YesNoAction("Run Event", "Runs this event",
								new InvokeServiceMethod(ScheduledJobService.Instance.RunEvent), "Run Event",
								$"Are you sure you want to run event '{EntityName ?? ""}'?")
							{
								AllowGroupActions = false
							});
						}
						else
						{
							actions.Add(new DisplayStringAction("Run Event", "Runs this event",
								"Cannot run disabled event. Enable prior to run", false, false));
						}
					}


					if (!IsEnabled)
					{
						// Enabling is refused when the calendar yields no next run time.
						// GetInitialRunTime throws when ScheduledItem is null, so an event
						// without an item is treated as having no next run time.
						if (ScheduledItem == null || !this.GetInitialRunTime(RunWhen).HasValue)
						{
							actions.Add(new DisplayStringAction("Enable Event", "Enables this event",
								"Event doesn't have next run time. Edit event calendar", false, false));
						}
						else
						{
							// enable
							actions.Add(new YesNoAction("Enable Event", "Enables this event",
								new InvokeServiceMethod((usercontext, entityID) =>
							{
								// The flag and the state are both set before UpdateEvent persists
								// them.
								this.IsEnabled = true;
								this.State = STATE_ENABLED;

								ScheduledJobService.Instance.UpdateEvent(usercontext, this);
							}), "Enable Event", "Enable this event?"));
						}
					}
					else
					{
						// disable
						actions.Add(new YesNoAction("Disable Event", "Disables this event", new InvokeServiceMethod((usercontext, entityID) =>
						{
							this.IsEnabled = false;
							this.State = STATE_DISABLED;

							ScheduledJobService.Instance.UpdateEvent(usercontext, this);
						}), "Disable Event", "Disable this event?"));
					}
				}
			}
			return actions.ToArray();
		}

		private void DeleteScheduledEvent(AbstractUserContext userContext, string id)
		{
			// Removes the row, then any queued thread job with the same id, then the configuration
			// stored under FlowId.
			new DynamicORM().Delete(this.GetType(), id);
			ThreadJobService.RemoveFromQueue(id);
			// delete the configuration that this points to 
			ConfigurationStorageService.Instance.Delete(userContext, this.FlowId);
		}


		/// <summary>
		/// lastRunDate is passed straight to the calendar, which decides the next time.
		/// </summary>
		public DateTime? GetInitialRunTime(DateTime? lastRunDate)
		{
			if (ScheduledItem == null)
			{
				throw new InvalidOperationException("No ScheduledItem attached. Cannot calculate initial run time.");
			}
			return ComputeNextRunTime(lastRunDate);
		}

		private DateTime? ComputeNextRunTime(DateTime? time)
		{
			// Without a calendar there is no next run time, and callers see null.
			if (Calendar != null)
				return Calendar.ComputeNextRunTime(this, time);

			return null;
		}

		public DateTime? RunTarget()
		{
			try
			{
				// SetState stores at once, so Running is visible while the item executes.
				SetState(STATE_RUNNING);

				AbstractEventScheduledItem asEventScheduledItem = this.ScheduledItem as AbstractEventScheduledItem;
				if (asEventScheduledItem != null)
				{
					// The item's flow id falls back to the event's flow id.
					if (string.IsNullOrWhiteSpace(asEventScheduledItem.FlowId))
						asEventScheduledItem.FlowId = this.FlowId;

					asEventScheduledItem.RunScheduledItem();
					// Counted only after RunScheduledItem returns without throwing.
					CaptureHeartbeat.CurrentCaptureData.NumberOfJobStarts++;

					// Store it back into the serialized property.
					ScheduledItem = asEventScheduledItem;
				}

				// Also reached when the item is not an AbstractEventScheduledItem, in which case
				// nothing ran but Success is still recorded.
				SetState(STATE_SUCCESS);

				// The next run is computed from now, not from the previous run time.
				return this.ComputeNextRunTime(DateUtilities.Now());
			}
			catch (Exception e)
			{
				// Any exception in the try lands here, including one from SetState or the
				// calendar.
				SetState(STATE_FAILED);

				log.Warn(e, $"Error running Scheduled Item: {EntityName}");

				if (createTaskOnEventFailure)
				{
					CreateEventFailureErrorAssignment(EntityName, e);
				}

				if (RequeueFailedActions)
				{
					// A requeued failure returns now plus the delay. Returning null means no
					// further run.
					return DateUtilities.Now().AddMinutes(RequeueDelayInMins);
				}
				else
				{
					return null;
				}
			}
		}

		private void CreateEventFailureErrorAssignment(string entityName, Exception ex)
		{
			log.Debug("Creating event failure error assignment");

			// Embeds the exception message, and in the description the stack trace, in HTML
			// paragraphs. A null or empty name leaves a double space after "Event".
			Assignment errorAssignment = new Assignment
			{
				EntityName = $"Event {(string.IsNullOrEmpty(entityName) ? "" : entityName)} encountered an error during execution: <p><span>{ex.Message}</span></p>",
				EntityDescription = "<p><span>Error Message: " + ex.Message + "</span></p>" +
				                    "<p><span>Stack Trace: " + ex.StackTrace + "</span></p>",
				StartDate = DateUtilities.Now(),
				Priority = "High",
				Handler = new ToDoAssignmentHandler()
			};

			// Saved first so that AssignmentId is set before the group assignment.
			AssignmentService.Instance.Save(new SystemUserContext(), errorAssignment);

			var name = @"ADMINISTRATORS GROUP";

			// Assigns the task to the group named in name, looked up as a GroupID.
			AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(), errorAssignment.AssignmentId, name, GroupIdentifierType.GroupID);
		}

		private void SetState(String status)
		{
			// Do not set state for a deleted EventSchedule
			ORM<EventSchedule> schedORM = new ORM<EventSchedule>();

			// When Fetch finds no row, nothing is stored and the in-memory State keeps its old
			// value.
			if (schedORM.Fetch(EventScheduleId, false, false) != null)
			{
				State = status;
				schedORM.Store(this);
			}
		}

		/// <summary>
		/// Same reset as CheckBeforeImport. GetActions passes RunWhen to GetInitialRunTime, so
		/// after an import that call receives null.
		/// </summary>
		public void ImportEntityCompleted()
		{
			// next time to run needs to be recalculated after import.
			this.runWhen = null;
		}

		public void CheckBeforeImport()
		{
			// next time to run needs to be recalculated after import.
			this.runWhen = null;
		}
	}
}
