/*
 * Builds the context-menu item arrays that the UI shows for single entities, folders, multi-entity
 * group actions, specified group actions and flow group actions. The single-entity and folder
 * builders turn action headers into a filter predicate and pass it to one shared builder. That
 * builder puts favourite actions first, then leaf actions, then category submenus with optional
 * subcategory levels, and each click runs the action through ActionHelper. The group builders keep
 * only handlers that can work on many entities and label each item with how many of the selected
 * entities it applies to. AreDifferent compares two group-action sets, so callers can tell whether
 * a rebuilt menu would change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace NorbeTix.UI.Actions
{
    public static class ContextMenuItemsBuilder
    {
        private static readonly Log log = new Log(typeof (ContextMenuItemsBuilder));

        /// <summary>
        /// Delegates with ignoreNavigateAction false and the other navigation options left at their
        /// defaults.
        /// </summary>
        public static ContextMenuItem[] BuildActions(IEnumerable<BaseActionType> actions, string entityClassName,
            string entityId, string folderId)
        {
            return BuildActions(actions, entityClassName, entityId, folderId, false);
        }
        /// <summary>
        /// Same as the five-argument overload with every navigation flag false, so all allowed
        /// navigate actions are kept.
        /// </summary>
        public static ContextMenuItem[] BuildActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
        {
            return BuildActions(actions, entityClassName, entityId, folderId, false, false, false);
        }

        /// <summary>
        /// Returns null for null input. Otherwise it returns one item per usable group action, with
        /// category-less items first and then one submenu per non-empty category, ordered by
        /// category key.
        /// </summary>
        public static ContextMenuItem[] BuildGroupActions(GroupAction[] groupActions, int entitiesCount, string folderId = null)
        {
            if (groupActions == null)
                return null;

            // Keeps only actions whose handler class name resolves to a type implementing
            // IMultipleActionHandler. Actions with no handler, no class name or an unresolved type
            // are dropped before grouping.
            groupActions = groupActions
                .Where(
                    groupAction =>
                        {
                            if (groupAction.Action.SilverLightActionHandler == null ||
                                groupAction.Action.SilverLightActionHandler.ClassName == null)
                                return false;

                            Type actionType =
                                TypeUtilities.FindTypeByFullName(groupAction.Action.SilverLightActionHandler.ClassName);
                            if (actionType == null ||
                                !typeof (NorbeTix.UI.Actions.Interfaces.IMultipleActionHandler).IsAssignableFrom(
                                    actionType))
                                return false;

                            return true;
                        }).ToArray();

            var groupsByCategory =
                groupActions.GroupBy(a => a.Action.Category)
                    .OrderBy(g => g.Key).Select(g => new {group = g.Key, groupValues = g});

            var mi = new List<ContextMenuItem>();
            var categorylessItems = new List<ContextMenuItem>();
            foreach (var groupValues in groupsByCategory)
            {
                List<ContextMenuItem> groupMenuItems = new List<ContextMenuItem>();

                // The later OrderBy sets the final order by name. Because LINQ's OrderBy is
                // stable, actions with equal names stay in Order sequence.
                foreach (var groupAction in groupValues.groupValues.OrderBy(a => a.Action.Order).OrderBy(a => a.Action.Name))
                {
                    var eActions = groupAction.Entities;
                    // Each item carries one action-info record per entity the action applies to.
                    // An entity without its own folder id falls back to the folderId argument.
                    var item = new ActionHandlerMenuItem(eActions.Select(x => ActionMessageUtils.BuildEntityActionInfo(x.EntityFolderId ?? folderId, x.EntityTypeName, x.EntityId, x.ActionUniqueName)).ToArray(), groupAction.Action)
                        {
                            // Shows how many selected entities support the action, e.g. 3 of 10
                            // selected entities gives "Name 3/10".
                            Label =
                                groupAction.Name + string.Format(" {0}/{1}", groupAction.Entities.Length, entitiesCount)
                        };
                    item.Tag = groupAction;
                    groupMenuItems.Add(item);
                }


                if (string.IsNullOrEmpty(groupValues.group))
                    categorylessItems.AddRange(groupMenuItems);
                else
                    mi.Add(new ContextMenuItem(groupValues.group, groupMenuItems.ToArray()));

            }

            // Category-less items go before all category submenus, keeping their own relative
            // order.
            mi.InsertRange(0, categorylessItems);

            return mi.ToArray();
        }

        /// <summary>
        /// Filters headers before building. Only headers that allow single actions pass, and
        /// navigate headers are then checked against the flags and the grid default.
        /// </summary>
        public static ContextMenuItem[] BuildActions(IEnumerable<ActionHeader> actions, string entityClassName,
            string entityId, string folderId, bool ignoreNavigateAction,
            bool ignoreNavigateToParent = false, bool navigateInNewWindow = false)
        {
            if (null == actions)
                return null;
            Predicate<ActionHeader> includeItemsPredicate = (item) =>
            {
                if (!item.AllowSingleActions)
                    return false;

                if (!(item is NavigateActionHeader))
                    return true;

                // Changes the header object itself as a side effect of filtering, so the caller's
                // NavigateActionHeader keeps NewWindow after this call.
                if (navigateInNewWindow)
                    ((NavigateActionHeader) item).NavigationType = NavigateType.NewWindow;

                // With ignoreNavigateAction, a navigation whose target folder is the entity itself
                // is hidden.
                if (ignoreNavigateAction && ((NavigateActionHeader) item).FolderId == entityId)
                    return false;

                // With ignoreNavigateToParent, a navigation back to the containing folder is
                // hidden.
                if (ignoreNavigateToParent && ((NavigateActionHeader) item).FolderId == folderId)
                    return false;


                // The grid's default navigation is left out of the menu, presumably because it
                // already runs on its own.
                if (item.IsDefaultGridAction)
                    return false;

                return true;
            };

            return BuildContextMenuItems(actions, includeItemsPredicate, entityClassName, entityId, folderId);
        }
        public static ContextMenuItem[] BuildActions(IEnumerable<BaseActionType> actions, string entityClassName,
            string entityId, string folderId, bool ignoreNavigateAction, bool ignoreNavigateToParent = false, bool navigateInNewWindow = false)
        {
            if (null == actions)
                return null;

            // Copies the fields into new ActionHeader objects. The Select is deferred, so every
            // enumeration in the shared builder creates fresh copies. The copies are plain
            // ActionHeader instances, so the navigate-specific checks in the predicate do not
            // apply to them.
            IEnumerable<ActionHeader> actionHeaders =
                actions.Select(item => new ActionHeader
                {
                    Tp = item.Tp,
                    Id = item.Id,
                    Ca = item.Ca,
                    SCa = item.SCa,
                    Nm = item.Nm,
                    Fv = item.Fv,
                    Or = item.Or,
                    Tr = item.Tr,
                    Flg = item.Flg
                });
            return BuildActions(actionHeaders, entityClassName, entityId, folderId, ignoreNavigateAction, ignoreNavigateToParent, navigateInNewWindow);
        }

        /// <summary>
        /// Folder variant of the filter. A navigate header whose name starts with "Preview" is
        /// dropped. A new-window navigation is always kept, and any other navigation to the folder
        /// itself is dropped.
        /// </summary>
        public static ContextMenuItem[] BuildFolderActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
        {
            if (null == actions)
                return null;
            Predicate<ActionHeader> includeItemsPredicate = (item) =>
            {
                if (!item.AllowSingleActions)
                    return false;

                if (!(item is NavigateActionHeader))
                    return true;

                if (item.Name.StartsWith("Preview"))
                    return false;

                var ahItem = item as NavigateActionHeader;

                if (ahItem.NavigationType == NavigateType.NewWindow)
                    return true;

                if (ahItem.FolderId == entityId)
                    return false;

                return true;
            };

            return BuildContextMenuItems(actions, includeItemsPredicate, entityClassName, entityId, folderId);
        }

        /// <summary>
        /// Shared builder. The predicate filters normal entries but not the favourites block, so a
        /// favourite appears at the top even when the predicate rejects it.
        /// </summary>
        private static ContextMenuItem[] BuildContextMenuItems(IEnumerable<ActionHeader> actions,
            Predicate<ActionHeader> includeItemsPredicate,
            string entityClassName, string entityId, string folderId)
        {
            if (null == actions)
                return null;
            var contextMenuItems = new List<ContextMenuItem>();
            var specialActions = new List<ContextMenuItem>();
            var otherTopLevelItems = new List<ContextMenuItem>();

            string entityName = entityClassName;
            // Type.Delimiter is '.', so "A.B.Order" becomes "Order", which is used to build each
            // item's action reference id.
            if (!string.IsNullOrEmpty(entityName))
                entityName = entityName.Split(Type.Delimiter).Last();

            specialActions.AddRange(actions.Where(a => a.IsFavorite).Select(a =>
                new ContextMenuItem(a.FavoriteName ?? a.Name,
                    ThemeManager.Instance.GetThemedImageByKey("ActionRun"),
                    (item) =>
                    {
                        // SilverServices.Context is read when the item is clicked, not when the
                        // menu is built.
                        ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId);
                    }, false)
                {
                    CanBeFavorite = true,
                    IsFavorite = true,
                    IsRootFavorite = true,
                    ActionReferenceId = a.BuildActionReferenceId(entityName)
                }));

            // Groups by category and orders by key, so the null or empty category comes first in
            // this loop.
            var groupsByCategory =
                actions.GroupBy(a => a.Category)
                    .OrderBy(g => g.Key).Select(g => new {group = g.Key, groupValues = g});

            foreach (var g in groupsByCategory)
            {
                Func<ActionHeader, ContextMenuItem> selector = (a) =>
                    new ContextMenuItem(a.Name, ThemeManager.Instance.GetThemedImageByKey("ActionRun"), (item) =>
                    {
                        ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId);
                    }, false)
                    {
                        CanBeFavorite = true,
                        IsFavorite = a.IsFavorite,
                        Category = g.group,
                        ActionReferenceId = a.BuildActionReferenceId(entityName)
                    };

                // For a named category this list only tells whether anything passed the filter.
                // The shown items are rebuilt per subcategory below, so the predicate runs twice
                // on each action of such a category.
                List<ContextMenuItem> groupMenuItems = g.groupValues.OrderBy(a => a.Order).ThenBy(a => a.Name).Where(a => includeItemsPredicate(a)).Select(selector).ToList();

                // Actions without a category become top-level leaf items.
                if (string.IsNullOrEmpty(g.group))
                {
                    otherTopLevelItems.AddRange(groupMenuItems);
                }
                else if (groupMenuItems.Count > 0)
                {
                    var groupsByCategory1 =
                        g.groupValues.GroupBy(x => x.SubCategory)
                            .OrderBy(x => x.Key).Select(x => new {group1 = x.Key, categoryValues1 = x});

                    var categoryMenuItems = new List<ContextMenuItem>();

                    foreach (var x in groupsByCategory1)
                    {
                        selector = (a) =>
                            new ContextMenuItem(
                                a.Name,
                                ThemeManager.Instance.GetThemedImageByKey("ActionRun"), (item) =>
                                {
                                    ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName,
                                        entityId, folderId);
                                }, false)
                                {
                                    Tag = a,
                                    IsFavorite = a.IsFavorite,
                                    CanBeFavorite = true,
                                    Category = g.group,
                                    SubCategory = x.group1,
                                    ActionReferenceId = a.BuildActionReferenceId(entityName)
                                };

                        ContextMenuItem[] items = x.categoryValues1.OrderBy(a => a.Order).ThenBy(a => a.Name).Where(a => includeItemsPredicate(a)).Select(selector).ToArray();

                        // Actions with a blank or whitespace-only subcategory sit directly in the
                        // category menu. Others are wrapped in a subcategory submenu, even when
                        // the filter leaves that submenu empty.
                        if (string.IsNullOrWhiteSpace(x.group1))
                        {
                            categoryMenuItems.AddRange(items);
                        }
                        else
                        {
                            categoryMenuItems.Add(new ContextMenuItem(x.group1, items.ToArray()));
                        }
                    }

                    // A category menu is added only when it has at least one entry.
                    if (categoryMenuItems.Count > 0)
                        otherTopLevelItems.Add(new ContextMenuItem(g.group, categoryMenuItems.ToArray()));

                }
            }
            // Both inserts go at index 0, so the second call puts leaf items (no children) before
            // the submenus. Each block is sorted by label, e.g. leaves "Copy", "Delete" then menus
            // "Export", "Workflow".
            contextMenuItems.InsertRange(0,
                otherTopLevelItems.Where(a => a.Items.Count > 0).OrderBy(a => a.Label));
            contextMenuItems.InsertRange(0,
                otherTopLevelItems.Where(a => a.Items.Count == 0).OrderBy(a => a.Label));

            // Favourites go at the very top, followed by a separator only when other items exist
            // below them.
            if (specialActions.Count > 0)
            {
                if (contextMenuItems.Count > 0)
                    contextMenuItems.Insert(0, ContextMenuItem.SeparatorItem);
                contextMenuItems.InsertRange(0, specialActions);
            }
            return contextMenuItems.ToArray();
        }

        /// <summary>
        /// Runs the BaseActionType builder with ignoreNavigateAction true, so navigation to the
        /// entity itself is hidden. It then drops top-level items whose label starts with
        /// "Preview"; items nested in category submenus are not checked.
        /// </summary>
        public static ContextMenuItem[] BuildContextFolderActions(IEnumerable<BaseActionType> actions, string entityClassName, string entityId, string folderId)
        {
            if (null == actions)
                return null;

            var cItems = BuildActions(actions, entityClassName, entityId, folderId, true);
            return
                cItems.Where(item => !item.Label.StartsWith("Preview")).ToArray();
        }

        /// <summary>
        /// Same steps as the BaseActionType overload above, for action headers.
        /// </summary>
        public static ContextMenuItem[] BuildContextFolderActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
        {
            if (null == actions)
                return null;

            var cItems = BuildActions(actions, entityClassName, entityId, folderId, true);
            return
                cItems.Where(item => !item.Label.StartsWith("Preview")).ToArray();
        }

        /// <summary>
        /// Unlike the other builders this has no null check, so the array must not be null. Every
        /// item receives the same entity list, and the order of the input is kept.
        /// </summary>
        public static ContextMenuItem[] BuildSpecifiedGroupAction(SpecifiedGroupAction[] specifiedGroupActions,
            EntityTypeAndId[] entityTypeAndIds)
        {
            var contextMenuItems = new List<ContextMenuItem>();
            ContextMenuItem item;
            foreach (var action in specifiedGroupActions)
            {
                item = new SpecifiedGroupActionMenuItem(action, entityTypeAndIds);
                item.Label = action.Name;
                item.Tag = action;
                contextMenuItems.Add(item);
            }

            return contextMenuItems.ToArray();
        }

        /// <summary>
        /// Every item shares the report context id and row ids; the array must not be null.
        /// </summary>
        public static ContextMenuItem[] BuildFlowGroupAction(FlowGroupAction[] flowGroupActions, string reportContextId, int[] rowIds )
        {
            var contextMenuItems = new List<ContextMenuItem>();
            ContextMenuItem item;
            foreach (var action in flowGroupActions)
            {
                item = new FlowGroupActionMenuItem(action, reportContextId, rowIds);
                item.Label = action.GroupActionName;
                item.Tag = action;
                contextMenuItems.Add(item);
            }

            return contextMenuItems.ToArray();
        }

        /// <summary>
        /// Stops at the first difference GetDifferences yields, so only one difference is ever
        /// needed to return true.
        /// </summary>
        public static bool AreDifferent(IEnumerable<GroupAction> x, IEnumerable<GroupAction> y)
        {
            bool different = false;

            foreach (Difference<GroupAction> diff in ArrayUtilities.GetDifferences(x, y, ActionsAreEqual))
            {
                different = true;
                break;
            }

            return different;
        }

        /// <summary>
        /// Two nulls count as equal and one null as unequal. Otherwise the result is true when
        /// either the names match or the nested actions compare equal; a field that is null on
        /// either side adds nothing.
        /// </summary>
        private static bool ActionsAreEqual(GroupAction x, GroupAction y)
        {
            if (x == null && y == null)
                return true;

            if (x != null && y == null)
                return false;

            if (x == null && y != null)
                return false;

            bool isEqual = false;
            if (x.Name != null && y.Name != null)
                isEqual |= x.Name.Equals(y.Name);

            if (x.Action != null && y.Action != null)
                isEqual |= ActionsAreEqual(x.Action, y.Action);

            return isEqual;
        }

        /// <summary>
        /// Any one match among subcategory, action group name or name is enough, but Order must
        /// also be equal. E.g. same name with orders 1 and 2 gives false, and with no comparable
        /// non-null field the result is false.
        /// </summary>
        private static bool ActionsAreEqual(BaseActionType x, BaseActionType y)
        {
            if (x == null && y == null)
                return true;

            if (x != null && y == null)
                return false;

            if (x == null && y != null)
                return false;

            bool isEqual = false;
            if (x.SubCategory != null && y.SubCategory != null)
                isEqual |= x.SubCategory.Equals(y.SubCategory);

            if (x.ActionGroupName != null && y.ActionGroupName != null)
                isEqual |= x.ActionGroupName.Equals(y.ActionGroupName);

            if (x.Name != null && y.Name != null)
                isEqual |= x.Name.Equals(y.Name);

            return isEqual && x.Order == y.Order;
        }

    }
}
