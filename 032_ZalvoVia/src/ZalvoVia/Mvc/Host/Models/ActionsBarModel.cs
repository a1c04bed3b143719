/*
 * Builds the view model for an action button bar. The constructor that takes
 * BaseActionBarActionsModel first chains to the parameterless one, which sets a fresh instance id
 * and empty lists. It then either adds empty placeholder groups in design mode or runs
 * UpdateActionFilters. That method picks the entity and gets action headers from the model or the
 * folder service. It filters the headers, turns them into buttons with any matching overrides and
 * sorts the groups into primary and secondary lists. It then tops those lists up to configured
 * minimums from groups marked None, may append an "All" group, and can set ShowAllButton on the
 * passed model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Security;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Models {
    public class ActionsBarModel : BaseActionBar {
        /// <summary>
        /// Groups with at least one Primary button. They stay in insertion order while the lists
        /// are built and are sorted by SortOrder only at the end of UpdateActionFilters.
        /// </summary>
        public List<ActionButtonGroupInfo> PrimaryGroupInfo;
        /// <summary>
        /// Kept ascending by SortOrder as groups are inserted. A possible "All" group is appended
        /// last.
        /// </summary>
        public List<ActionButtonGroupInfo> SecondaryGroupInfo;
        /// <summary>
        /// Primary groups followed by secondary ones, gathered before the final primary sort.
        /// </summary>
        public List<ActionButtonGroupInfo> AllGroupsActions;
        public string InstanceId { get; set; }
        public string ActionFunctionName { get; set; }
        public string ActionsForEntityId { get; set; }
        public string EntityTypeName { get; set; }

        public ActionsBarModel() {
            // Keeps only the letters and digits of a new GUID, dropping the hyphens, so the id can
            // go into the script function name below and each bar gets its own name.
            InstanceId = new string(Guid.NewGuid().ToString().Where(c => char.IsLetterOrDigit(c)).ToArray());
            ActionFunctionName = $"executeAction_{InstanceId}";
            PrimaryGroupInfo = new List<ActionButtonGroupInfo>();
            SecondaryGroupInfo = new List<ActionButtonGroupInfo>();
            AllGroupsActions = new List<ActionButtonGroupInfo>();
        }

        public ActionsBarModel(BaseActionBarActionsModel model) : this() {
            this.ShowAllButton = model.ShowAllButton;
            if (model.IsInDesignMode) {
                // Design mode shows empty placeholder groups and never calls the folder service.
                PrimaryGroupInfo.Add(new ActionButtonGroupInfo("Primary Button", new ActionButtonInfo[0]));
                SecondaryGroupInfo.Add(new ActionButtonGroupInfo("Secondary Button", new ActionButtonInfo[0]));
                SecondaryGroupInfo.Add(new ActionButtonGroupInfo("All", new ActionButtonInfo[0]));
            } else {
                this.UpdateActionFilters(model);
            }
            // The CSS classes are copied in both branches, after any filtering has run.
            this.ActionButtonsCssClass = model.ActionButtonsCssClass;
            this.MenuCssClass = model.MenuCssClass;
        }

        private void UpdateActionFilters(BaseActionBarActionsModel model) {
            var isMobile = Helpers.Helpers.IsMobileOrMobileTablet();
            // The minimums are copied before the early returns below, so they are set even when no
            // entity action exists.
            this.MinPrimaryActions = model.MinPrimaryActions;
            this.MinSecondaryActions = model.MinSecondaryActions;
            var slPrefix = "[SL]";
            if (model.ShowEntityActions) {
                // With entity actions shown, only the first entry decides the entity. A null or
                // empty list returns here and leaves every group list empty.
                if (model.EntityActions == null)
                    return;
                var entityAction = model.EntityActions.FirstOrDefault();
                if (entityAction == null)
                    return;
                ActionsForEntityId = entityAction.EntityID;
                EntityTypeName = entityAction.EntityTypeName;
            } else {
                ActionsForEntityId = model.FolderId;
                // Without an explicit type name, the full name of the Folder type is used.
                EntityTypeName = string.IsNullOrEmpty(model.EntityTypeName)
                    ? typeof(TorveNor.ServiceLayer.Services.Folder.Folder).ToString()
                    : model.EntityTypeName;
            }
            ActionHeader[] actionHeaders = null;
            if (model.ActionHeaders != null) {
                actionHeaders = model.ActionHeaders;
            } else {
                // With neither supplied headers nor an entity id, actionHeaders stays null and
                // becomes an empty array at the filtering step.
                if (!string.IsNullOrEmpty(ActionsForEntityId)) {
                    // normal behaviour showing actions for this folder
                    var descriptionAndActions = ServiceHolder.FolderService.GetDescriptionAndActionsForAnyEntity(
                        ContextHolder.GetCurrentUserContext(),
                        new[] { EntityActionType.Read, EntityActionType.Execute }, EntityTypeName,
                        ActionsForEntityId);
                    actionHeaders = descriptionAndActions.ActionHeaders;
                }
            }
            // Mobile filtering runs before the general filtering, on a value that may still be
            // null.
            if (isMobile) actionHeaders = Areas.HtmlPage.Controllers.PageController.FilterActionsMobile(actionHeaders);
            // Drops null headers and any navigate action whose FolderId equals model.FolderId, so
            // the bar offers no link to that folder.
            actionHeaders = (actionHeaders ?? new ActionHeader[0]).DoActionFiltering()
                .Where(a => a != null && (!(a is NavigateActionHeader) ||
                                          ((NavigateActionHeader)a).FolderId != model.FolderId)).ToArray();
            // When FilterActions is false this is an empty array, so the non-filtering branch
            // gives every button a null override.
            ActionButtonOverride[] overrides = (model.FilterActions ? model.ActionFilters : null) ?? new ActionButtonOverride[0];
            ActionButtonInfo[] buttonInfos = null;
            // In filtering mode only actions that have a matching override become buttons, and
            // they keep header order.
            if (model.FilterActions) {
                var tempFilters = new List<ActionButtonOverride>(overrides ?? new ActionButtonOverride[0]);
                List<ActionButtonInfo> tempButtonInfo = new List<ActionButtonInfo>();

                foreach (var action in actionHeaders) {
                    // An override matches on category, where two blank categories also count as
                    // equal, and on the untranslated name. The other branch instead compares the
                    // displayed Name and needs categories to be exactly equal.
                    var actionOverride = tempFilters.FirstOrDefault(f =>
                        f != null && (f.OriginalCategory == action.Category ||
                                      (string.IsNullOrWhiteSpace(f.OriginalCategory) &&
                                       string.IsNullOrWhiteSpace(action.Category))) &&
                        f.OriginalActionName == action.NonTranslatedName); // row with checkbox submitted..

                    if (actionOverride == null) continue;

                    ActionButtonInfo btnInfo = new ActionButtonInfo(action, actionOverride);
                    // Each duplicate action consumes its own override. For example, two identical
                    // headers with one override give one button, and the second header is skipped.
                    tempFilters.Remove(actionOverride); // don't reverse the order as FirstOrDefault needs it
                    tempButtonInfo.Add(btnInfo);
                }

                buttonInfos = tempButtonInfo.ToArray();
            } else {
                //rows with no checkbox submitted..
                buttonInfos = (actionHeaders ?? new ActionHeader[0]).Where(a =>
                    a != null && (!(a is NavigateActionHeader) ||
                                  ((NavigateActionHeader)a).FolderId != model.FolderId)).Select(a =>
                    new ActionButtonInfo(a, overrides.FirstOrDefault(o =>
                        o.OriginalActionName == a.Name && o.OriginalCategory == a.Category))).ToArray();
            }

            // Groups made only of None buttons are queued here, in the order met, as reserves for
            // the minimum-count top-ups below.
            var nullCategoryGouping = new Queue<IGrouping<Tuple<int, string>, ActionButtonInfo>>();

            //A non-empty Category name displays a button with Separator..
            IEnumerable<IGrouping<Tuple<int, string>, ActionButtonInfo>> grouped =
                buttonInfos.Where(a => string.IsNullOrWhiteSpace(a.Category))
                    .GroupBy(a => new Tuple<int, string>(a.SortIndex, a.Label)).Union(buttonInfos
                        .Where(a => !string.IsNullOrWhiteSpace(a.Category))
                        .GroupBy(a => new Tuple<int, string>(42024, a.Category)));

            // Uncategorized buttons are grouped by sort index and label, so equal pairs merge into
            // one group. Categorized buttons are grouped by category alone, since every such key
            // has the same fixed first element.
            foreach (var groupInfo in grouped) {
                ActionButtonGroupInfo subBtn = new ActionButtonGroupInfo(groupInfo.Key.Item2, groupInfo.ToArray());
                // A group with a context menu sorts by its lowest SortIndex, otherwise by its
                // key's first element. For example, category buttons with indexes 5 and 3 give 3
                // when hasContextmenu is set.
                if (subBtn.hasContextmenu) {
                    subBtn.SortOrder = groupInfo.Min(a => a.SortIndex);
                }
                else {
                    subBtn.SortOrder = groupInfo.Key.Item1;
                }

                // Each group lands in one place. All-None groups go to the reserve queue and force
                // the model's ShowAllButton on, groups with any Primary button go to the primary
                // list, and the rest go to the secondary list.
                if (groupInfo.All(a => a.DisplayType == ActionDisplayType.None)) {
                    nullCategoryGouping.Enqueue(groupInfo);
                    model.ShowAllButton = true;
                } else if (groupInfo.Any(a => a.DisplayType == ActionDisplayType.Primary)) {
                    // Labels containing the [SL] prefix anywhere are left out of both visible
                    // lists.
                    if (subBtn.Label.IndexOf(slPrefix) == -1) PrimaryGroupInfo.Add(subBtn);
                } else {
                    // Inserting after every group with a lower SortOrder keeps the list ascending.
                    // For example, orders [1, 4, 7] plus a new 4 give index 1, so it goes before
                    // the existing 4.
                    int index = SecondaryGroupInfo.Count(i => i.SortOrder < subBtn.SortOrder);
                    if (subBtn.Label.IndexOf(slPrefix) == -1) SecondaryGroupInfo.Insert(index, subBtn);
                }
            }

            ///// To get minimum button on the page..
            if (model.MinPrimaryActions > 0 && PrimaryGroupInfo.Count() < model.MinPrimaryActions) {
                var possiblePrimaryActions = new List<ActionButtonGroupInfo>();
                if (PrimaryGroupInfo.Count() > 0) possiblePrimaryActions.AddRange(PrimaryGroupInfo);
                int total = 0;
                // total counts only groups taken from the queue, so up to MinPrimaryActions
                // reserve groups are added on top of those already present. For example, a minimum
                // of 3 with one primary group can end with four. [SL] groups are dequeued but not
                // counted.
                while (total < model.MinPrimaryActions) {
                    if (nullCategoryGouping.Count == 0) break; //break out of loop..
                    var groupInfo = nullCategoryGouping.Dequeue();
                    var subBtn = new ActionButtonGroupInfo(groupInfo.Key.Item2, groupInfo.ToArray());
                    if (subBtn.hasContextmenu) {
                        subBtn.SortOrder = groupInfo.Min(a => a.SortIndex);
                    }
                    else {
                        subBtn.SortOrder = groupInfo.Key.Item1;
                    }

                    if (subBtn.Label.IndexOf(slPrefix) == -1) {
                        total++;
                        possiblePrimaryActions.Add(subBtn);
                    }
                }

                PrimaryGroupInfo = possiblePrimaryActions;
            }

            // Only reserves left over from the primary top-up are used here, so the primary
            // minimum is served first.
            if (model.MinSecondaryActions > 0 && SecondaryGroupInfo.Count() < model.MinSecondaryActions) {
                var possibleSecondaryActions = new List<ActionButtonGroupInfo>();
                if (SecondaryGroupInfo.Count() > 0) possibleSecondaryActions.AddRange(SecondaryGroupInfo);
                int total = 0;
                while (total < model.MinSecondaryActions) {
                    if (nullCategoryGouping.Count == 0) break; //break out of loop..
                    var groupInfo = nullCategoryGouping.Dequeue();
                    ActionButtonGroupInfo subBtn = new ActionButtonGroupInfo(groupInfo.Key.Item2, groupInfo.ToArray());
                    if (subBtn.hasContextmenu) {
                        subBtn.SortOrder = groupInfo.Min(a => a.SortIndex);
                    }
                    else {
                        subBtn.SortOrder = groupInfo.Key.Item1;
                    }
                    // The position is worked out before the [SL] check, using the same ascending
                    // insertion as the grouping loop.
                    int index = possibleSecondaryActions.Count(g => g.SortOrder < subBtn.SortOrder);
                    if (subBtn.Label.IndexOf(slPrefix) == -1) {
                        total++;
                        possibleSecondaryActions.Insert(index, subBtn);
                    }
                }

                SecondaryGroupInfo = possibleSecondaryActions;
            }
            // The "All" group holds every header left after filtering, not only the grouped
            // buttons, and is added only when at least one header remains. It reads the model's
            // flag, which the grouping loop may have set.
            if (model.ShowAllButton && (actionHeaders ?? new ActionHeader[0]).Length > 0)
                SecondaryGroupInfo = SecondaryGroupInfo.Union(new ActionButtonGroupInfo[] {
                        new ActionButtonGroupInfo("All",
                            (actionHeaders ?? new ActionHeader[0]).Select(a => new ActionButtonInfo(a, null)).ToArray(),
                            ActionDisplayType.Secondary)
                    })
                    .ToList();

            //join all categories..
            AllGroupsActions = PrimaryGroupInfo.Union(SecondaryGroupInfo).ToList();

            //primary is shown depending on rendering
            PrimaryGroupInfo = PrimaryGroupInfo.OrderBy(c => c.SortOrder).ToList();
        }
    }
}
