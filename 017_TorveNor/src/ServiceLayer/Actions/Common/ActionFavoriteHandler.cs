/*
 * Adds, removes and applies favorite markings on actions shown for platform entities, either
 * shared or per user. Adding derives a subtype from the entity (folder behavior type, element
 * registration behavior or kind, or extension data type), stamps the current root account unless
 * the favorite is shared, and stores an ActionFavorite record. Removal and application both read
 * records back from EntityCache and filter them by action name and category. They then accept a
 * record only if its subtype fits the entity and its user is empty or the current root account.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    public static class ActionFavoriteHandler
    {
        /// <summary>
        /// Each call builds and stores a new record; no existing record with the same category and
        /// name is looked up first, so adding twice stores two records.
        /// </summary>
        public static void AddActionFavorite(IPlatformEntity entity, string category, string name, bool forSubType, bool forAllUsers, string newName)
        {
            ActionFavorite af = new ActionFavorite();
            af.ActionCategory = category;
            af.ActionName = name;
            af.OverrideName = newName;
            // This is the full name of the runtime type, so ProcessActionForFavorite applies the
            // favorite only to entities of exactly this type and not to base or derived types.
            af.EntityType = entity.GetType().FullName;
            // Leaving UserId null makes the record shared, because every matching check accepts an
            // empty UserId for any user.
            if (!forAllUsers)
            {
                af.UserId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;
            }
            // The first matching branch wins, checked in the order Folder, ElementRegistration,
            // AbstractEntity. For other entity types, or when no subtype value is found, SubType
            // stays null while ForSubType is still true, and the record then matches any subtype.
            if (forSubType)
            {
                af.ForSubType = true;
                if (entity is Folder)
                {
                    if (!string.IsNullOrEmpty((entity as Folder).FolderBehaviorType))
                    {
                        af.SubType = (entity as Folder).FolderBehaviorType;
                    }
                }
                else if (entity is ElementRegistration)
                {
                    ElementRegistration r = (entity as ElementRegistration);
                    af.SubType = r.BehaviorType;
                    // With no behavior type, the first element kind found in the fixed order Form,
                    // Flow, Page, Report, Rule, TruthTable names the subtype. For example,
                    // attributes {Report, Flow} give "Flow". If none of these kinds is present,
                    // SubType stays empty.
                    if (string.IsNullOrEmpty(af.SubType))
                    {
                        if (r.ElementAttribute.Any(er1 => er1 == ElementType.Form))
                        {
                            af.SubType = "Form";
                        }
                        else if (r.ElementAttribute.Any(er1 => er1 == ElementType.Flow))
                        {
                            af.SubType = "Flow";
                        }
                        else if (r.ElementAttribute.Any(er1 => er1 == ElementType.Page))
                        {
                            af.SubType = "Page";
                        }
                        else if (r.ElementAttribute.Any(er1 => er1 == ElementType.Report))
                        {
                            af.SubType = "Report";
                        }
                        else if (r.ElementAttribute.Any(er1 => er1 == ElementType.Rule))
                        {
                            af.SubType = "Rule";
                        }
                        else if (r.ElementAttribute.Any(er1 => er1 == ElementType.TruthTable))
                        {
                            af.SubType = "TruthTable";
                        }
                    }
                }
                else if (entity is AbstractEntity)
                {
                    // The subtype is the extension object's runtime type name, which removal and
                    // application compare against the same expression.
                    if ((entity as AbstractEntity).ExtensionData != null)
                    {
                        af.SubType = (entity as AbstractEntity).ExtensionData.GetType().FullName;
                    }
                }
            }
            DynamicORM dom = new DynamicORM();
            dom.Store(af);
        }

        /// <summary>
        /// Records are found by name and category only, not by entity type. Each one is deleted
        /// when its subtype fits the given entity and its user is empty or the current account, so
        /// a shared record can be deleted by any user.
        /// </summary>
        public static void RemoveActionFavorite(IPlatformEntity entity, string category, string name)
        {
            ActionFavorite[] afAll = EntityCache<ActionFavorite>.GetCache().FindAll(ac => ac.ActionName == name && ac.ActionCategory == category);
            if (afAll != null && afAll.Length > 0)
            {
                foreach (ActionFavorite ac in afAll)
                {
                    // A record with no subtype fits any entity and goes straight to the user check
                    // in the else branch below.
                    if (!string.IsNullOrEmpty(ac.SubType))
                    {
                        // The type order matches the one used when adding. For entities that are
                        // none of these three types, subtyped records are left in place.
                        if (entity is Folder)
                        {
                            // A folder with no behavior type deletes no subtyped record.
                            if (!string.IsNullOrEmpty((entity as Folder).FolderBehaviorType))
                            {
                                if (ac.SubType == (entity as Folder).FolderBehaviorType)
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                            }
                        }
                        else if (entity is ElementRegistration)
                        {
                            ElementRegistration r = (entity as ElementRegistration);
                            if (!string.IsNullOrEmpty(r.BehaviorType))
                            {
                                if (ac.SubType == r.BehaviorType)
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                            }
                            else
                            {
                                // For a registration without a behavior type, a record whose
                                // subtype is any of the six fallback kind names is deleted,
                                // whether or not this registration has that element kind.
                                if (ac.SubType == "Form")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                                else if (ac.SubType == "Flow")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                                else if (ac.SubType == "Page")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                                else if (ac.SubType == "Report")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                                else if (ac.SubType == "Rule")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                                else if (ac.SubType == "TruthTable")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        new DynamicORM().Delete(ac);
                                }
                            }
                        }
                        else if (entity is AbstractEntity)
                        {
                            if ((entity as AbstractEntity).ExtensionData != null && (entity as AbstractEntity).ExtensionData.GetType().FullName == ac.SubType)
                            {
                                if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                    new DynamicORM().Delete(ac);
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                            new DynamicORM().Delete(ac);
                    }
                }
            }
        }


        /// <summary>
        /// Flags the action when a stored favorite fits the entity. The acceptance rules mirror
        /// RemoveActionFavorite, except that records are also filtered by exact entity type name.
        /// </summary>
        public static void ProcessActionForFavorite(IPlatformEntity entity, BaseActionType action)
        {
            ActionFavorite[] afAll = EntityCache<ActionFavorite>.GetCache().AllEntities;
            // Returns early when no favorites exist at all, which skips the filtered search.
            if (afAll == null || afAll.Length == 0) return;
            // The filter reads action.Name now, before SetupAction may rename it. A later call
            // with the same action object would therefore search for the overridden name instead.
            ActionFavorite[] af = EntityCache<ActionFavorite>.GetCache().FindAll(ac => ac.EntityType == entity.GetType().FullName && ac.ActionName == action.Name && ac.ActionCategory == action.Category);
            if (af != null && af.Length > 0)
            {
                // Several records can match, such as a shared one and a per-user one, and each
                // accepted record calls SetupAction in turn. The last accepted record with a
                // non-empty OverrideName sets the final name. For example, accepted overrides
                // "Open" then "" leave Name as "Open".
                foreach (ActionFavorite ac in af)
                {
                    // An empty subtype matches any entity of this type, so only the user check
                    // applies.
                    if (string.IsNullOrEmpty(ac.SubType))
                    {
                        if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                        {
                            SetupAction(action, ac);
                        }
                    }
                    else
                    {
                        if (entity is Folder)
                        {
                            if (!string.IsNullOrEmpty((entity as Folder).FolderBehaviorType))
                            {
                                if (ac.SubType == (entity as Folder).FolderBehaviorType)
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                            }
                        }
                        else if (entity is ElementRegistration)
                        {
                            ElementRegistration r = (entity as ElementRegistration);
                            if (!string.IsNullOrEmpty(r.BehaviorType))
                            {
                                if (ac.SubType == r.BehaviorType)
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                            }
                            else
                            {
                                // As in removal, with no behavior type any of the six fallback
                                // kind names is accepted without checking the registration's own
                                // element kinds.
                                if (ac.SubType == "Form")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                                else if (ac.SubType == "Flow")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                                else if (ac.SubType == "Page")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                                else if (ac.SubType == "Report")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                                else if (ac.SubType == "Rule")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                                else if (ac.SubType == "TruthTable")
                                {
                                    if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                        SetupAction(action, ac);
                                }
                            }
                        }
                        else if (entity is AbstractEntity)
                        {
                            // Compares the extension object's runtime type name the same way
                            // AddActionFavorite derived it. A null ExtensionData rejects every
                            // subtyped record.
                            if ((entity as AbstractEntity).ExtensionData != null && (entity as AbstractEntity).ExtensionData.GetType().FullName == ac.SubType)
                            {
                                if (string.IsNullOrEmpty(ac.UserId) || ac.UserId == UserContextHolder.GetRootUserContext().GetAccount().AccountID)
                                    SetupAction(action, ac);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only ever sets Favorite to true, never back to false, and leaves Name untouched when no
        /// override is stored.
        /// </summary>
        private static void SetupAction(BaseActionType action, ActionFavorite ac)
        {
            action.Favorite = true;
            if (!string.IsNullOrEmpty(ac.OverrideName))
            {
                action.Name = ac.OverrideName;
            }
        }
    }
}
