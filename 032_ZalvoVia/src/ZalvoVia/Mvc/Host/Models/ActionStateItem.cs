/*
 * Builds timeline view models for folder entities from FolderEntitySummaryData.
 * BaseFolderStateItem holds the shared name and date. FolderStateItem copies type names, color,
 * initials and creator from either an AbstractEntity or an EntityHeaderData output value, and
 * resolves the entity id from ShortTypeName. It then turns the action headers into at most three
 * visible buttons, one catch-all button for the remaining actions, and a default action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Models
{
    public abstract class BaseFolderStateItem
    {
        public string Id { get; set; }

        /// <summary>
        /// The entity may be null, because FolderStateItem passes null when its output value is not
        /// an AbstractEntity; Name and DisplayDate then keep their defaults unless a subclass sets
        /// them.
        /// </summary>
        protected BaseFolderStateItem(TorveNor.ServiceLayer.AbstractEntity entity)
        {
            if (entity != null)
            {
                DisplayDate = entity.ModifiedDate;
                Name = entity.EntityName;
            }
        }

        public string Name { get; set; }

        public DateTime DisplayDate { get; set; }

        public bool IsLast { get; set; }
    }

    public class FolderStateItem : BaseFolderStateItem
    {

        public FolderEntitySummaryData DataItem { get; set; }

        /// <summary>
        /// The base call uses an as-cast, so an EntityHeaderData output value reaches the base as
        /// null, and its name and date are filled in by the switch below instead.
        /// </summary>
        public FolderStateItem(FolderEntitySummaryData dataItem) : base(dataItem.EntityData.OutputValue as TorveNor.ServiceLayer.AbstractEntity)
        {
            DataItem = dataItem;

            this.FullTypeName = dataItem.EntityFullTypeName;
            this.ShortTypeName = dataItem.EntityShortTypeName;
            this.ItemColor = dataItem.Color;
            this.Initials = dataItem.AccountInitials;

            switch (dataItem.EntityData.OutputValue)
            {
                case TorveNor.ServiceLayer.AbstractEntity entity:
                    this.CreatedBy = entity.CreatedBy;
                    break;
                case TorveNor.Data.ORMapper.EntityHeaderData entityHeader:
                    this.CreatedBy = entityHeader.CreatedBy;
                    DisplayDate = entityHeader.ModifiedDate;
                    Name = entityHeader.EntityName;
                    break;
            }

            // This must stay last: EntityId, which every button receives, reads DataItem and
            // ShortTypeName, and both are assigned above.
            SetActionButtons(dataItem.Actions);

        }

        public string FullTypeName { get; set; }
        public string ShortTypeName { get; set; }
        /// <summary>
        /// The id property is chosen by ShortTypeName; if the output value is not of the matching
        /// type, the as-cast yields null. Any unlisted type name falls back to EntityHeaderData.Id.
        /// </summary>
        public string EntityId
        {
            get
            {
                switch (ShortTypeName)
                {
                    case "Document":
                        return (DataItem.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.Document.Document)?.DocumentID;
                    case "Assignment":
                        return (DataItem.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.Assignments.Assignment)?.AssignmentId;
                    case "Comment":
                        return (DataItem.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.Comment.Comment)?.CommentId;
                    case "FolderState":
                        return (DataItem.EntityData?.OutputValue as FolderState)?.FolderStateId;
                    case "FileReferenceEntity":
                        return (DataItem.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.FileReference.FileReferenceEntity)?.FileReferenceId;
                    default:
                        return (DataItem.EntityData?.OutputValue as TorveNor.Data.ORMapper.EntityHeaderData)?.Id;

                }
            }
        }
        public string CreatedBy { get; set; }
        public double? Percentage { get; set; }
        public NorbeTix.UI.Utilities.DesignerColor ItemColor { get; set; }

        public bool IsCompleted { get; set; }
        public string Initials { get; set; }

        public List<TimelineBaseActionButton> Buttons { get; set; }
        public TimelineActionsButton AllActionsButton { get; set; }
        public TimelineBaseActionButton DefaultAction { get; set; }

        /// <summary>
        /// With null actions this returns early, leaving Buttons, AllActionsButton and
        /// DefaultAction null.
        /// </summary>
        private void SetActionButtons(ActionHeader[] actions)
        {
            if (actions == null)
            {
                return;
            }
            // Primary actions are those whose Flg has a third character other than '0', ordered by
            // that character, so '1' (full buttons) sorts before, for example, '2'.
            ActionHeader[] primaryActions = actions.Where((s) => { return s.Flg.Length > 2 && s.Flg[2] != '0'; }).OrderBy((s) => { return s.Flg[2]; }).ToArray();

            var allNames = new List<string>();

            List<TimelineBaseActionButton> actionButtons = new List<TimelineBaseActionButton>();

            foreach (var action in primaryActions)
            {
                // set the default 
                if (action.IsDefaultGridAction)
                {
                    // Each later default action overwrites an earlier one, so the last flagged
                    // primary action in sort order wins.
                    DefaultAction = new TimelineActionButton(EntityId, FullTypeName, action);
                }
                var actionName = action.Ca ?? action.Nm;
                if (allNames.IndexOf(actionName) < 0)
                {
                    allNames.Add(actionName);
                }
            }
            

            List<string> processedActionIds = new List<string>();
            bool processing = true;

            // All serves as a loop that stops as soon as the lambda returns false. Once three
            // buttons exist, the next iteration sets processing to false. Example: with five
            // ungrouped primary actions, three buttons are built and the fourth iteration stops
            // the loop, so actions four and five stay unprocessed and go to the all-actions
            // button.
            primaryActions.All(action =>
            {
                TimelineBaseActionButton actionButton = null;
                if(actionButtons.Count >= 3)
                {
                    processing = false;
                }
                else
                {
                    if (action.Ca != null)
                    {
                        // An action whose group was already handled, or whose Ca already names a
                        // button, is skipped. actionButton stays null and the loop continues.
                        if (!processedActionIds.Any(s => s == action.Id) && !actionButtons.Any(s => s.Name == action.Ca))
                        {
                            // This gathers every primary action sharing this Ca, clears Ca on the
                            // Clone results, and marks all their ids as processed so later members
                            // of the group are skipped.
                            var cgActions = primaryActions.Where(s => s.Ca == action.Ca).Select(c => Helpers.CloneUtility.Clone(c)).ToArray();

                            foreach (var a in cgActions)
                            {
                                a.Ca = null;
                                processedActionIds.Add(a.Id);
                            }
                            // A one-member group becomes a plain button built from the action
                            // itself; larger groups become a single TimelineActionsButton named by
                            // Ca.
                            if (cgActions.Length == 1)
                            {
                                if (action.Flg.Length > 2 && action.Flg[2] == '1')
                                {
                                    actionButton = new TimelineActionButton(EntityId, FullTypeName, action);
                                }
                                else
                                {
                                    actionButton = new TimlineLinkActionButton(EntityId, FullTypeName, action);
                                }
                            }
                            else
                            {
                                actionButton = new TimelineActionsButton(EntityId, FullTypeName, cgActions, action.Ca);
                            }
                        }
                    }
                    else
                    {
                        // For ungrouped actions, a Flg[2] of '1' gives a TimelineActionButton and
                        // any other non-'0' value gives a link button.
                        processedActionIds.Add(action.Id);
                        if (action.Flg.Length > 2 && action.Flg[2] == '1')
                        {
                            actionButton = new TimelineActionButton(EntityId, FullTypeName, action);
                        }
                        else
                        {
                            actionButton = new TimlineLinkActionButton(EntityId, FullTypeName, action);
                        }
                    }
                }
                // if we did not end early because we have hit limit or have a duplicate then we add our actionButton to the buttons
                if (actionButton != null)
                {
                    actionButtons.Add(actionButton);
                }
                return processing;
            });

            // create the all actions button

            var allActions = actions.Where((s) => { return processedActionIds.IndexOf(s.Id) < 0; }).ToArray();

            // The all-actions button receives every input action not turned into a button. This
            // includes actions filtered out of primaryActions (Flg[2] of '0' or Flg no longer than
            // two) and those cut off by the three-button limit. The button is created even when
            // that list is empty.
            var allbutton = new TimelineAllActionsButton(EntityId, FullTypeName, allActions);

            AllActionsButton = allbutton;

            // LINQ ordering is stable, so TimelineActionButton instances move first while keeping
            // their relative order.
            Buttons = actionButtons.OrderByDescending(s => s is TimelineActionButton).ToList();

            if (DefaultAction == null)
            {
                // This falls back to the first button, or to null when no buttons were built.
                DefaultAction = Buttons.FirstOrDefault();
            }

        }

    }
}
