/*
 * Builds and parses delimited text keys that name an action, either global or tied to one entity,
 * and resolves such a key back to an action object. The Make methods join a prefix, the action
 * fields and an optional bracketed subcategory with a shared delimiter. The Get methods split on
 * the same delimiter, branch on the first part and read fields by position. Resolution fetches
 * candidate actions from FolderService and matches them by name and by a category string rebuilt
 * the same way the Make methods build it.
 */
using System;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Service
{
    public static class ActionIdentifierHelper
    {
        private const string ENTITY_ACTION_PREFFIX = "E";
        private const string GLOBAL_ACTION_PREFFIX = "G";
        private const string Delimiter = "|!~|";
        /// <summary>
        /// Every lookup asks FolderService for actions of these four types, so an action of another
        /// type is never resolved from a unique name.
        /// </summary>
        private static EntityActionType[] ALL_ACTIONS = new EntityActionType[]{EntityActionType.CLI, EntityActionType.Silverlight, EntityActionType.Mvc, EntityActionType.MvcMobile};
        /// <summary>
        /// Entity keys have five parts: prefix, entity id, entity type name, action name and
        /// category; for example id 42, type Customer, action Approve, category Sales yields
        /// E|!~|42|!~|Customer|!~|Approve|!~|Sales.
        /// </summary>
        private const string ENTITY_ACTION_UNIQUE_NAME_FORMAT = ENTITY_ACTION_PREFFIX + Delimiter + "{0}" + Delimiter + "{1}" + Delimiter + "{2}" + Delimiter + "{3}";
        /// <summary>
        /// Global keys have three parts: prefix, action name and category.
        /// </summary>
        private const string GLOBAL_ACTION_UNIQUE_NAME_FORMAT = GLOBAL_ACTION_PREFFIX + Delimiter + "{0}" + Delimiter + "{1}";

        public static string MakeEntityActionUniqueName(string entityId, string entityTypeName, string actionName, string actionCategory, string actionSubCategory = null)
        {
            // The subcategory is folded into the category before validation, so Sales with
            // subcategory Q1 becomes Sales[Q1], and a null category with subcategory Q1 becomes
            // [Q1].
            if (!string.IsNullOrEmpty(actionSubCategory))
                actionCategory = actionCategory + "[" + actionSubCategory + "]";

            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentException("entityId cannot be null nor empty", "entityId");
            }

            if (string.IsNullOrEmpty(entityTypeName))
            {
                throw new ArgumentException("entityTypeName cannot be null nor empty", "entityTypeName");
            }

            if (string.IsNullOrEmpty(actionName))
            {
                throw new ArgumentException("actionName cannot be null nor empty", "actionName");
            }

            // A null category is written as an empty string, so the key has exactly five parts as
            // long as no argument contains the delimiter.
            return string.Format(ENTITY_ACTION_UNIQUE_NAME_FORMAT, entityId, entityTypeName, actionName, actionCategory ?? "");
        }

        public static string MakeGlobalActionUniqueName(string actionName, string actionCategory, string actionSubCategory = null)
        {
            if (string.IsNullOrEmpty(actionName))
            {
                throw new ArgumentException("actionName cannot be null nor empty", "actionName");
            }

            if (!string.IsNullOrEmpty(actionSubCategory))
                actionCategory = actionCategory + "[" + actionSubCategory + "]";

            // A null or empty category becomes an empty final part; for example Refresh with no
            // category gives G|!~|Refresh|!~|.
            return string.Format(GLOBAL_ACTION_UNIQUE_NAME_FORMAT, actionName, actionCategory ?? "");
        }

        public static BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string uniqueName)
        {
            if (string.IsNullOrEmpty(uniqueName))
            {
                throw new ArgumentException("uniqueName cannot be null nor empty", "uniqueName");
            }
            // Delegates with BaseActionType as the filter type, so any matching action qualifies
            // whatever its subclass.
            return GetActionByUniqueName<BaseActionType>(userContext, uniqueName);
        }

        public static string GetEntityIdFromUniqueName(string uniqueName)
        {
            if (string.IsNullOrEmpty(uniqueName))
            {
                throw new ArgumentException("uniqueName cannot be null nor empty", "uniqueName");
            }

            var nameParts = uniqueName.Split(new string[] { Delimiter }, StringSplitOptions.None);
            if (nameParts.Length == 0)
            {
                throw new LoggedException(string.Format("invalid action unique name '{0}'", uniqueName));
            }

            // Global keys carry no entity, so null is returned rather than an error.
            if (nameParts[0] == GLOBAL_ACTION_PREFFIX)
            {
                // it's a global action
                return null;
            }
            else if (nameParts[0] == ENTITY_ACTION_PREFFIX)
            {
                // A key with fewer than five parts has no category slot, so it is rejected even
                // though only the id at index 1 is read.
                if (nameParts.Length < 5)
                {
                    throw new LoggedException(string.Format("invalid entity action unique name '{0}'", uniqueName));
                }

                return nameParts[1];
            }
            else
            {
                throw new LoggedException(string.Format("invalid action unique name '{0}'. It doesn't identify a global nor an entity action.", uniqueName));
            }
        }

        /// <summary>
        /// Reads index 2 of an entity key; unlike GetEntityIdFromUniqueName, a short entity key or
        /// an unknown prefix returns null instead of throwing, and only an empty input throws.
        /// </summary>
        public static string GetEntityTypeNameFromUniqueName(string uniqueName)
        {
            if (string.IsNullOrEmpty(uniqueName))
            {
                throw new ArgumentException("uniqueName cannot be null nor empty", "uniqueName");
            }

            var nameParts = uniqueName.Split(new string[] { Delimiter }, StringSplitOptions.None);
            if (nameParts.Length == 0)
            {
                throw new LoggedException(string.Format("invalid action unique name '{0}'", uniqueName));
            }

            if (nameParts[0] == GLOBAL_ACTION_PREFFIX)
            {
                // it's a global action
                return null;
            }
            else if (nameParts[0] == ENTITY_ACTION_PREFFIX)
            {
                if (nameParts.Length < 5)
                {
                    return null;
                }

                return nameParts[2];
            }
            else
            {
                return null;
            }
        }

        public static T GetActionByUniqueName<T>(AbstractUserContext userContext, string uniqueName) where T : BaseActionType
        {
            if (string.IsNullOrEmpty(uniqueName))
            {
                throw new ArgumentException("uniqueName cannot be null nor empty", "uniqueName");
            }

            var nameParts = uniqueName.Split(new string[] { Delimiter }, StringSplitOptions.None);
            if (nameParts.Length == 0)
            {
                throw new LoggedException(string.Format("invalid action unique name '{0}'", uniqueName));
            }

            if (nameParts[0] == GLOBAL_ACTION_PREFFIX)
            {
                // global action
                if (nameParts.Length < 3)
                {
                    throw new LoggedException(string.Format("invalid global action unique name '{0}'", uniqueName));
                }

                var actionName = nameParts[1];
                var category = nameParts[2];

                BaseActionType[] actions = FolderService.Instance.GetGlobalActions(userContext, ALL_ACTIONS);
                foreach (var action in actions)
                {
                    // The first action of type T whose name matches and whose rebuilt category
                    // equals the key's category is returned; later matches are ignored.
                    if (action is T && action.Name == actionName)
                    {
                        // Rebuilds Category[SubCategory] the way the Make methods do, so a key
                        // made from Sales and Q1 matches an action with Category Sales and
                        // SubCategory Q1.
                        var c = action.Category;
                        if (!string.IsNullOrEmpty(action.SubCategory))
                            c = string.Format("{0}[{1}]", action.Category, action.SubCategory);


                        // Null and empty count as equal because the Make methods write a null
                        // category as an empty string, while the action's Category may still be
                        // null.
                        if (category == c || (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(c)))
                        {
                            return action as T;
                        }
                    }
                }
            }
            else if (nameParts[0] == ENTITY_ACTION_PREFFIX)
            {
                // an entity action
                if (nameParts.Length < 5)
                {
                    throw new LoggedException(string.Format("invalid entity action unique name '{0}'", uniqueName));
                }

                var entityId = nameParts[1];
                // The entity id is registered with ReplayService under a fixed key name before the
                // entity's actions are fetched.
                ReplayService.RegisterSavedObjectKey(entityId, "EntityActionIdentifier");

                var entityType = nameParts[2];
                var actionName = nameParts[3];
                var category = nameParts[4];

                BaseActionType[] actions = FolderService.GetActionsForAnyEntity(userContext, ALL_ACTIONS, entityType, entityId, false);
                foreach (var action in actions)
                {
                    if (action is T && action.Name == actionName)
                    {
                        var c = action.Category;
                        if (!string.IsNullOrEmpty(action.SubCategory))
                            c = string.Format("{0}[{1}]", action.Category, action.SubCategory);

                        if (category == c  || (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(c)))
                        {
                            return action as T;
                        }
                    }
                }

            }
            else
            {
                throw new LoggedException(string.Format("invalid action unique name '{0}'. It doesn't identify a global nor an entity action.", uniqueName));
            }

            // Reached when the key is well formed but no candidate matched, so callers must handle
            // null.
            return null;
        }
    }
}
