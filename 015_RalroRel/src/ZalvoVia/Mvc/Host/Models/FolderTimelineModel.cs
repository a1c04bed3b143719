/*
 * Builds the data a folder timeline view works from. FolderTimelineModel.Create copies a typed
 * activity component's settings into a new model, choosing the folder id, sort, row limit and
 * order from the component or the service. FolderStateItem wraps one FolderEntitySummaryData
 * entry: it takes name, date and creator from the full entity or its header, then turns the
 * entry's action headers into up to three inline buttons, a default action and an "Action" menu
 * for the rest. AssignmentStateItem adds readable age strings for assignment durations and moves a
 * completed assignment's display date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using RalroRel.Overrides;
using RalroRel.Utilities;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Models
{
	public class FolderTimelineModel
	{
		public FolderTimelineModel()
		{
			// The id comes from GenerateDomElementId when the model is built, so callers need not
			// set it.
			Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
		}

		public string Id { get; set; }
		public string FolderId { get; set; }
		public bool ShowPendingAssignment { get; set; }
		public bool GetFolderIdfromSelectionBus { get; set; }
		public string SelectionBusName { get; set; }
		public bool ShowFilters { get; set; }
		public int MaxStatesBeforeForcedExpand { get; set; }
		public Welnotec.Components.Page.Activity.StateHeadersMode StateHeadersMode { get; set; }
		public FolderTimelineFilter Filter { get; set; }
		public bool TurnOffTimeStamps { get;set; }
		public bool ShowDataInReverseOrder { get;set; }
		public bool HideStates { get; set; }

		public Welnotec.Components.Page.Activity.FolderTimelineSortOrder OrderBy { get; set; }
		
	    public static string GetDateTime(DateTime date, bool turnOffTimeStamps)
	    {
		    if (turnOffTimeStamps)
		    {
		    	return DateTimeUtilities.DateTimeFormatting(date, DateTimeFormat.DefaultDateWithTime);
		    }

		    return DateTimeUtilities.DateTimeFormatting(date,DateTimeFormat.Default);
		}

	    /// <summary>
	    /// The folderTimelineMaxStatesBeforeForcedExpand argument is used only when the component's
	    /// MaxStatesMode is UseValuesFromService; in any other mode the component's own value is
	    /// kept.
	    /// </summary>
	    public static FolderTimelineModel Create<T>(TypedSilverlightComponentModel<T> silverPart, int folderTimelineMaxStatesBeforeForcedExpand)
		    where T: Welnotec.Components.Page.Activity.AbstractActivityPanel
	    {
		    FolderTimelineModel model = new FolderTimelineModel();
		    
		    // When the folder comes from the selection bus, FolderId stays null, so the model
		    // carries no fixed folder and only SelectionBusName identifies the source.
		    if (!silverPart.TypedComponent.GetFolderIdfromSelectionBus) 
				model.FolderId = silverPart.FolderId;

		    model.ShowPendingAssignment = silverPart.TypedComponent.ShowPendingAssignments;
		    model.GetFolderIdfromSelectionBus = silverPart.TypedComponent.GetFolderIdfromSelectionBus;
		    model.SelectionBusName = silverPart.TypedComponent.SelectionBusName;
		    model.ShowFilters = silverPart.TypedComponent.ShowFilters;
		    model.StateHeadersMode = silverPart.TypedComponent.StateHeadersMode;
		    // Only SortBy is set on the new filter; its other members keep their defaults.
		    model.Filter = new FolderTimelineFilter()
		    {
			    SortBy = silverPart.TypedComponent.HideStates
				    //sorting by type is disabled when there are no state headers.
				    ? Welnotec.Components.Page.Activity.SortBy.State
				    : silverPart.TypedComponent.SortBy
		    };
		    
		    model.ShowDataInReverseOrder = silverPart.TypedComponent.ShowDataInReverseOrder;

		    if (silverPart.TypedComponent.MaxStatesMode == Welnotec.Components.Page.Activity.MaxStatesMode.UseValuesFromService)
		    {
			    model.MaxStatesBeforeForcedExpand = folderTimelineMaxStatesBeforeForcedExpand;
		    }
		    else
			    model.MaxStatesBeforeForcedExpand = silverPart.TypedComponent.MaxStatesBeforeForcedExpand;
		    
		    model.TurnOffTimeStamps = silverPart.TypedComponent.TurnOffTimeStamps;
		    
			model.HideStates = silverPart.TypedComponent.HideStates;

		    // OrderBy is taken only from a FolderTimelineSilverPart; for any other panel type it
		    // keeps the enum's default value.
		    if (silverPart.TypedComponent is Welnotec.Components.Page.Activity.FolderTimelineSilverPart folderTimeline)
		    {
			    model.OrderBy = folderTimeline.OrderBy;
		    }

		    return model;
		    
	    }
    }

	/// <summary>
	/// Timeline entry whose output value may be an Assignment; when it is not, the entry behaves
	/// like a plain FolderStateItem and both age strings stay null.
	/// </summary>
	public class AssignmentStateItem : FolderStateItem
	{
		private Assignment assignment;

		public AssignmentStateItem(TorveNor.ServiceLayer.Services.Folder.FolderEntitySummaryData dataItem, Welnotec.Components.Page.Activity.FolderTimelineSortOrder orderBy)
			: base(dataItem, orderBy)
		{
			assignment = dataItem.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.Assignments.Assignment;
			if (assignment != null)
			{
				// A zero or negative duration leaves its age string null rather than producing
				// "less than a minute".
				if (assignment.AssignmentTimeInSeconds > 0)
					AssignmentTimeAge = GetAge(TimeSpan.FromSeconds(assignment.AssignmentTimeInSeconds));
				if (assignment.AssignmentInteractionTimeInSeconds > 0)
					AssignmentInteractionTimeAge = GetAge(TimeSpan.FromSeconds(assignment.AssignmentInteractionTimeInSeconds));
				// Only a completed assignment with a completion time replaces DisplayDate;
				// otherwise the date set by the base constructors remains.
				if (assignment.Completed && assignment.CompletedDateTime.HasValue)
				{
					// subtract 1/2 second from display date to force ordering after assignment creation
					DisplayDate = assignment.CompletedDateTime.Value.AddMilliseconds(-500);
				}
			}
		}

		public string AssignmentTimeAge { get; private set; }
		public string AssignmentInteractionTimeAge { get; private set; }

		/// <summary>
		/// Reduces a span to its largest whole unit, counting a year as 365 days, a month as 30 and
		/// a week as 7, with integer division truncating. For example 400 days gives "1 year", 59
		/// days "1 month", 13 days "1 week", 90 seconds "1 minute" and 45 seconds "less than a
		/// minute".
		/// </summary>
		private string GetAge(TimeSpan span )
		{
			if (span.Days >= 365) 
				return $"{span.Days / 365} year{(span.Days / 365 == 1 ? "" : "s")}";
			if (span.Days >= 30) 
				return $"{span.Days / 30} month{(span.Days / 30 == 1 ? "" : "s")}";
			if (span.Days >= 7) 
				return $"{span.Days / 7} week{(span.Days / 7 == 1 ? "" : "s")}";
			if (span.Days >= 1) 
				return $"{span.Days} day{(span.Days > 1 ? "s" : "")}";
			// Hours are never used: a span under one day is given in minutes, so 5 hours shows as
			// "300 minutes".
			var minutes = (int)span.TotalMinutes;
			if (minutes >= 1) 
				return $"{minutes} minute{(minutes > 1 ? "s" : "")}";
			return "less than a minute";
		}
	}

	/// <summary>
	/// Name and DisplayDate start from the entity's EntityName and ModifiedDate; with a null entity
	/// they stay null and DateTime.MinValue until a subclass sets them.
	/// </summary>
	public abstract class BaseFolderStateItem
	{
		public string Id { get; set; }

		protected BaseFolderStateItem(AbstractEntity entity, Welnotec.Components.Page.Activity.FolderTimelineSortOrder orderBy)
		{
			if (entity != null)
			{
				DisplayDate = entity.ModifiedDate;
				Name = entity.EntityName;
			}
		}

		public string Name { get; set; }
		public DateTime DisplayDate { get; set;}

		public bool IsLast { get; set; }
	}

	public class FolderStateItem : BaseFolderStateItem
	{

		public FolderEntitySummaryData DataItem { get; set; }

		/// <summary>
		/// dataItem and its EntityData must be non-null, since both are dereferenced before any
		/// check.
		/// </summary>
		public FolderStateItem(TorveNor.ServiceLayer.Services.Folder.FolderEntitySummaryData dataItem, Welnotec.Components.Page.Activity.FolderTimelineSortOrder orderBy)
			: base(dataItem.EntityData.OutputValue as AbstractEntity, orderBy)
		{
			DataItem = dataItem;

			FullTypeName = dataItem.EntityFullTypeName;
			ShortTypeName = dataItem.EntityShortTypeName;
			ItemColor = dataItem.Color;
			Initials = dataItem.AccountInitials;

			// When the output value is an EntityHeaderData rather than an AbstractEntity, the base
			// constructor received null, so Name and DisplayDate are filled here from the header.
			if (dataItem.EntityData.OutputValue is AbstractEntity typedOutput) {
				CreatedBy = typedOutput.CreatedBy;

			}else if (dataItem.EntityData.OutputValue is  EntityHeaderData headerData)
			{
				CreatedBy = headerData.CreatedBy;
				DisplayDate = headerData.ModifiedDate;
				Name = headerData.EntityName;
			}
			
			SetActionButtons(dataItem.Actions);
		}
		
		public string FullTypeName { get; set; }
		public string ShortTypeName { get; set; }

		/// <summary>
		/// Read on each access; SetActionButtons passes it to every button, so DataItem must be
		/// assigned before that call, as the constructor does.
		/// </summary>
		public string EntityId
		{
			get { return DataItem.EntityData.Name; }
		}

		public string CreatedBy { get; set; }

		public double? Percentage { get; set; }

		public DesignerColor ItemColor { get; set; }

		public bool IsCompleted { get; set; }

		public string Initials { get; set; }

		public List<TimelineBaseActionButton> Buttons { get; set; }

		public TimelineActionsButton AllActionsButton { get;set; }
		public TimelineBaseActionButton DefaultAction { get; set; }

		/// <summary>
		/// Inline buttons come from actions that are not Hidden and allow single use, taken in
		/// Flg[2] order. Actions sharing a Ca value become one button, and actions without Ca
		/// become link buttons. Everything not shown inline ends up in the "Action" menu, which
		/// also gets ungrouped copies of the inline actions.
		/// </summary>
		private void SetActionButtons(ActionHeader[] actions)
		{
			// With null actions, Buttons, AllActionsButton and DefaultAction all stay null.
			if (actions == null)
				return;
			var primaryActions = actions.Where(s => s.DisplayType != ActionDisplayType.Hidden && s.AllowSingleActions)
				.OrderBy(s => s.Flg[2])
				.ToArray();

			List<TimelineBaseActionButton> processedActionButtons = new List<TimelineBaseActionButton>();

			// If several actions are default grid actions, the last one in Flg[2] order wins.
			foreach (ActionHeader action in primaryActions)
			{
				if (action.IsDefaultGridAction)
				{
					DefaultAction = new TimelineActionButton(EntityId, FullTypeName, action);
				}
			}
			
			List<string> processedActionIds = new List<string>();
			bool processing = true;

			// All serves as a loop that stops at the first false return: once three buttons exist,
			// the next action sets processing to false and ends the loop without being handled.
			primaryActions.All(action =>
			{
				TimelineBaseActionButton buttonToAdd = null;
				if (processedActionButtons.Count >= 3)
				{
					processing = false;
				}
				else if (action.Ca != null && !processedActionIds.Contains(action.Id))
				{
					var exists = processedActionButtons.Any(s => s.Name == action.Ca);
					if (!exists)
					{
						// Every action with the same Ca joins the group, even ones past the point
						// where the loop stops. For example, A (Ca "Edit"), B (no Ca) and C (Ca
						// "Edit") give an "Edit" menu button holding A and C, then a link for B; C
						// is later skipped because its id is already recorded.
						var actionsToGroup = primaryActions.Where(s => s.Ca == action.Ca).Select(c => CloneUtility.Clone(c)).ToArray();

						foreach (var actionToGroup in actionsToGroup)
						{
							actionToGroup.Ca = null;
							processedActionIds.Add(actionToGroup.Id);
						}

						// A group of one becomes a single action button, while a larger group
						// becomes a menu button named by the shared Ca.
						if (actionsToGroup.Length == 1)
						{
							buttonToAdd = new TimelineActionButton(EntityId, FullTypeName, actionsToGroup[0]);
						}
						else
						{
							buttonToAdd = new TimelineActionsButton(EntityId, FullTypeName, actionsToGroup, action.Ca);
						}
					}
				}
				else if (!processedActionIds.Contains(action.Id))
				{
					processedActionIds.Add(action.Id);
					buttonToAdd = new TimlineLinkActionButton(EntityId, FullTypeName, action);
				}

				if (buttonToAdd != null)
					processedActionButtons.Add(buttonToAdd);

				return processing;
			});

			// make a copy of the primary actions that were processed for all action buttons group.
			var noneGroupActions = primaryActions
				.Where(action => processedActionIds.Contains(action.Id))
				.Select(action =>
				{
					var act = CloneUtility.Clone(action);
					act.Ca = null;
					act.DisplayType = ActionDisplayType.Default;
					return act;
				});
			

			// The menu gets every original action that was not shown inline, including Hidden ones
			// and ones without AllowSingleActions, followed by the copies; the deferred copy query
			// is evaluated here, after processedActionIds is complete.
			var actionList = actions
				.Where(s => !processedActionIds.Contains(s.Id))
				.Concat(noneGroupActions) // event with No "Ca" property still want to include them in "Actions ..." button
				.ToArray();
			
			AllActionsButton = new TimelineActionsButton(EntityId, FullTypeName, actionList, "Action");
			// Ordering by a bool descending puts TimelineActionButton instances first; the sort is
			// stable, so each set keeps its Flg[2] order.
			Buttons = processedActionButtons.OrderByDescending(s => s is TimelineActionButton).ToList();
			// With no default grid action, the first inline button becomes the default; with no
			// inline buttons it stays null.
			if (DefaultAction == null)
			{
				DefaultAction = Buttons.FirstOrDefault();
			}
		}
	}

}
