/*
 * Builds the view model for an action bar by turning a source model's action headers into button
 * groups, split between a primary list and a secondary list kept in SortOrder order. The
 * constructor that takes the source model either adds empty labeled groups in design mode or runs
 * UpdateActionFilters. That method filters the headers, applies overrides, groups the buttons,
 * tops up both lists from groups marked AllOnly and may append an "All" group. AllGroupsActions is
 * built from both lists at the end of that pass.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using Welnotec.Components.Page;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ActionsBarModel : BaseActionBar
    {
        public List<ActionButtonGroupInfo> PrimaryGroupInfo;
        public List<ActionButtonGroupInfo> SecondaryGroupInfo;
        public List<ActionButtonGroupInfo> AllGroupsActions;

        public string InstanceId { get; set; }
        public string ActionFunctionName { get; set; }
        public string ActionsForEntityId { get; set; }
        public string EntityTypeName { get; set; }

        public ActionsBarModel()
        {
            // Keeps only the letters and digits of a new GUID, dropping its hyphens, so each
            // instance gets a distinct 32-character id and ActionFunctionName contains no
            // punctuation.
            InstanceId = new string(Guid.NewGuid().ToString().Where(c => char.IsLetterOrDigit(c)).ToArray());
            ActionFunctionName = "executeAction_" + InstanceId;

            PrimaryGroupInfo = new List<ActionButtonGroupInfo>();
            SecondaryGroupInfo = new List<ActionButtonGroupInfo>();
            AllGroupsActions = new List<ActionButtonGroupInfo>();
        }

        public ActionsBarModel(BaseActionBarActionsModel model)
            : this()
        {
            ShowAllButton = model.ShowAllButton;
            // In design mode no real actions are read; three groups with no buttons, labeled
            // Primary Button, Secondary Button and All, are added instead.
            if(model.IsInDesignMode)
            {
                PrimaryGroupInfo.Add(new ActionButtonGroupInfo("Primary Button", new ActionButtonInfo[0]));
                SecondaryGroupInfo.Add(new ActionButtonGroupInfo("Secondary Button", new ActionButtonInfo[0]));
                SecondaryGroupInfo.Add(new ActionButtonGroupInfo("All", new ActionButtonInfo[0]));
            }
            else
            {
                this.UpdateActionFilters(model);
            }
            // The CSS classes are copied in both branches, after the groups are built.
            this.ActionButtonsCssClass = model.ActionButtonsCssClass;
            this.MenuCssClass = model.MenuCssClass;

        }

        /// <summary>
        /// Fills the group lists from the source model and, as a side effect, can set
        /// model.ShowAllButton on the source model itself.
        /// </summary>
        private void UpdateActionFilters(BaseActionBarActionsModel model)
        {

            MinPrimaryActions = model.MinPrimaryActions;
            MinSecondaryActions = model.MinSecondaryActions;
            var gearLabel = "[SL]";
            if (model.ShowEntityActions)
            {
                // A null or empty EntityActions ends the method early, leaving all three group
                // lists empty; otherwise the first entity action supplies the entity id and type
                // name.
                if (model.EntityActions == null)
                    return;
                var fistAction = model.EntityActions.FirstOrDefault();
                if (fistAction == null)
                    return;
                ActionsForEntityId = fistAction.EntityID;
                EntityTypeName = fistAction.EntityTypeName;
            }
            else
            {
                ActionsForEntityId = model.FolderId;
                // Without entity actions the folder is the target, and a blank type name falls
                // back to the full name of the Folder type.
                EntityTypeName = String.IsNullOrEmpty(model.EntityTypeName) ? typeof(TorveNor.ServiceLayer.Services.Folder.Folder).ToString() : model.EntityTypeName ;
                
            }

            ActionHeader[] allHeaders = null;

            if (model.ActionHeaders != null)
            {
                allHeaders = model.ActionHeaders;
            }
            // Null headers and navigate headers pointing at the model's own FolderId are dropped,
            // so the bar offers no navigation to the folder it is built for.
            allHeaders = (allHeaders ?? new ActionHeader[0])
                         .Where(a => a != null 
                                     && !(a is NavigateActionHeader 
                                          && ((NavigateActionHeader)a).FolderId == model.FolderId))
                         .ToArray();
            // Overrides are read only when FilterActions is set; otherwise overrides becomes an
            // empty array rather than null.
            ActionButtonOverride[] overrides = model.FilterActions 
                                               ? model.ActionFilters 
                                               : null;
            if (overrides == null)
                overrides = new ActionButtonOverride[] { };

            ActionButtonInfo[] actions = null;
            if (model.FilterActions)
            {
                List<ActionButtonOverride> actionFilters = 
                    new List<ActionButtonOverride>(overrides ?? new ActionButtonOverride[] { });
                List<ActionButtonInfo> filteredActions = new List<ActionButtonInfo>();
                foreach (ActionHeader action in allHeaders)
                {
                    
                    // A header matches when the categories are equal or both blank and
                    // OriginalActionName equals NonTranslatedName. The matched override is
                    // removed, so each override applies to at most one header, the first in header
                    // order, and headers without a match are left out.
                    ActionButtonOverride matchingOverride =
                        actionFilters.FirstOrDefault(f => (f != null && (((f.OriginalCategory == action.Category) 
                                                                          ||(string.IsNullOrWhiteSpace(f.OriginalCategory) 
                                                                             && string.IsNullOrWhiteSpace(action.Category))) && 
                                                                          (f.OriginalActionName == action.NonTranslatedName))));
                    if (matchingOverride != null)
                    {
                        ActionButtonInfo button = new ActionButtonInfo(action, matchingOverride);
                        actionFilters.Remove(matchingOverride);
                        filteredActions.Add(button);

                    }
                }
                actions = filteredActions.ToArray();
            }
            else
            {
                 // Every remaining header becomes a button; overrides is empty on this branch, so
                 // each button gets a null override.
                 actions = (allHeaders ?? new ActionHeader[0])
                                     .Where(a => a != null 
                                                 && !(a is NavigateActionHeader 
                                                      && ((NavigateActionHeader)a).FolderId == model.FolderId))
                                     .Select(a => new ActionButtonInfo(a, overrides.FirstOrDefault(o => o.OriginalActionName == a.Name && o.OriginalCategory == a.Category)))
                                     .ToArray();
            }
            // Holds groups whose actions are all AllOnly; they stay out of both lists here and are
            // used later to top them up.
            var groups = new Queue<IGrouping<Tuple<int, string>, ActionButtonInfo>>();

            // Uncategorized actions merge only when SortIndex and Label both match; categorized
            // actions are grouped by category alone under one fixed first key value, so SortIndex
            // does not split them.
            foreach (var group in actions.Where(a=> String.IsNullOrWhiteSpace( a.Category)).GroupBy(a=>new Tuple<int, string>(a.SortIndex,a.Label))
                                        .Union(actions.Where(a=> ! String.IsNullOrWhiteSpace( a.Category)).GroupBy(a => new Tuple<int, string>(42024, a.Category))))
            {
                ActionButtonGroupInfo btn = new ActionButtonGroupInfo(group.Key.Item2, group.ToArray());
                // A group with a context menu sorts by its smallest SortIndex, e.g. indexes 7 and
                // 3 give SortOrder 3; otherwise the key's first value is used.
                if (btn.hasContextmenu)
                {
                    btn.SortOrder = group.Min(a => a.SortIndex);
                }else
                    btn.SortOrder = group.Key.Item1;
                // AllOnly groups are queued instead of shown and switch the All button on.
                if(group.All( a=> a.DisplayType == ActionDisplayType.AllOnly))
                {
                    groups.Enqueue(group);
                    model.ShowAllButton = true;
                }
                else if(group.Any( a=> a.DisplayType == ActionDisplayType.PrimaryOnly))
                {
                    // Groups whose label contains "[SL]" are skipped here and in both top-up loops
                    // below.
                    if(btn.Label.IndexOf(gearLabel) == -1)
                        this.PrimaryGroupInfo.Add(btn);
                }
                else
                {
                    // Inserting at the count of groups with a lower SortOrder keeps this list
                    // ascending; with orders 1, 4, 4 a new group of order 4 goes to index 1, ahead
                    // of the equal ones.
                    var addIndex =  SecondaryGroupInfo.Count(i => i.SortOrder < btn.SortOrder);
                    if(btn.Label.IndexOf(gearLabel) == -1)
                        this.SecondaryGroupInfo.Insert(addIndex, btn);
                }
            }

            // Queued AllOnly groups are appended in queue order, with no sorting at this point.
            if (model.MinPrimaryActions > 0
                && PrimaryGroupInfo.Count() < model.MinPrimaryActions)
            {
                List<ActionButtonGroupInfo> primaryGroups = new List<ActionButtonGroupInfo>();
                if (PrimaryGroupInfo.Count() > 0)
                {
                    primaryGroups.AddRange(PrimaryGroupInfo);
                }
                // count tracks only groups added by this loop, not the list total: with a minimum
                // of 2 and one existing group, up to two more are added, giving three. A dequeued
                // "[SL]" group is discarded without counting.
                int count = 0;
                while (count < model.MinPrimaryActions)
                {
                    if (groups.Count == 0)
                        break;
                    var group = groups.Dequeue();
                    
                    ActionButtonGroupInfo btn = new ActionButtonGroupInfo(group.Key.Item2, group.ToArray());
                    if (btn.hasContextmenu)
                    {
                        btn.SortOrder = group.Min(a => a.SortIndex);
                    }else
                        btn.SortOrder = group.Key.Item1;
                    if(btn.Label.IndexOf(gearLabel) == -1)
                    {
                        count++;
                        primaryGroups.Add(btn);
                    }
                }
                PrimaryGroupInfo = primaryGroups;
            }
            // This top-up draws from the same queue after the primary one, so it gets only what
            // that pass left, and it inserts each group at its SortOrder position.
            if (model.MinSecondaryActions > 0
                && SecondaryGroupInfo.Count() < model.MinSecondaryActions)
            {
                List<ActionButtonGroupInfo> primaryGroups = new List<ActionButtonGroupInfo>();
                if (SecondaryGroupInfo.Count() > 0)
                {
                    primaryGroups.AddRange(SecondaryGroupInfo);
                }
                int count = 0;
                while (count < model.MinSecondaryActions)
                {
                    if (groups.Count == 0)
                        break;
                    var group = groups.Dequeue();
                    ActionButtonGroupInfo btn = new ActionButtonGroupInfo(group.Key.Item2, group.ToArray());
                    if (btn.hasContextmenu)
                    {
                        btn.SortOrder = group.Min(a => a.SortIndex);
                    }else
                        btn.SortOrder = group.Key.Item1;
                    var addAtIndex = primaryGroups.Count(g => g.SortOrder < btn.SortOrder);
                    if(btn.Label.IndexOf(gearLabel) == -1)
                    {
                        count++;
                        primaryGroups.Insert(addAtIndex, btn);
                    }
                }
                SecondaryGroupInfo = primaryGroups;
            }
            // The All group holds a button with no override for every header that survived the
            // null and current-folder filter, not only the filtered actions, and is added only if
            // such a header exists.
            if (model.ShowAllButton)
            {
                if ((allHeaders ?? new ActionHeader[0]).Count() > 0)
                {
                    SecondaryGroupInfo = (SecondaryGroupInfo.Union(new ActionButtonGroupInfo[] { 
                    new ActionButtonGroupInfo("All", (allHeaders ?? new ActionHeader[0]).Select(a => new ActionButtonInfo(a, null)).ToArray(), ActionDisplayType.Selected)
                    }))
                    .ToList();
                }
            }

            // Taken before the primary list is sorted, so AllGroupsActions keeps primary groups in
            // insertion order.
            AllGroupsActions = PrimaryGroupInfo.Union(SecondaryGroupInfo).ToList();
            PrimaryGroupInfo = PrimaryGroupInfo.OrderBy(c => c.SortOrder).ToList();

        }
    }
}
