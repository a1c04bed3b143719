/*
 * Supplies the behavior for rules that decide whether an action is hidden, and runs those rules
 * when actions are shown. ProcessInputDeclaration looks up the rule's folder and, from the kind of
 * extension that folder carries, declares inputs named Action, Entity, EntityExtension and
 * FlowEntityExtension. IsAllowed later builds DataPair arrays under those same names from a live
 * entity and action, so the names in both places must stay in step. Each of the three lookup
 * methods fetches the folder again and reads its extension on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.EntityActions;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design;

namespace TorveNor.ServiceLayer.Actions.ActionRuleFilter
{
    /// <summary>
    /// Every editing switch below returns false, so a rule with this behavior keeps a fixed shape:
    /// users can't pick it, edit its inputs, change its behavior or type, allow actions or load
    /// samples.
    /// </summary>
    public class ActionRuleFilterBehavior : DefaultRuleBehavior
    {
        public override string Name
        {
            get
            {
                return "Action Filter Rule";
            }
        }

        /// <summary>
        /// The same message is returned for any rule passed in; a true result is what IsAllowed
        /// treats as hiding the action.
        /// </summary>
        public override string GetUserMessage(Rule r)
        {
            return @"Return true to 'Filter Out' this action";
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool AllowUserToEditRuleInputData
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeBehavior
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeRuleType
        {
            get
            {
                return false;
            }
        }

        public override bool CanAllowActions
        {
            get
            {
                return false;
            }
        }

        public override bool CanLoadSampleSet
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Turns AllowActions off before the base runs, in line with CanAllowActions returning
        /// false.
        /// </summary>
        public override void OnBehaviorAssigned(Rule r)
        {
            // don't allow actions
            r.AllowActions = false;

            base.OnBehaviorAssigned(r);
        }

        /// <summary>
        /// Only the first entry of inputData is kept, then Action is always added, followed by
        /// whichever of Entity, EntityExtension and FlowEntityExtension the folder lookups resolve.
        /// For example, a flow-execution actions folder whose TypeName resolves to T gives [first
        /// input, Action:ActionHeader, Entity:Folder, EntityExtension:FlowTrackingFolderData,
        /// FlowEntityExtension:T].
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            List<DataDescription> data = new List<DataDescription>();
            // bring in the original data
            if (inputData != null && inputData.Length > 0)
            {
                data.Add(inputData.FirstOrDefault());
            }

            // add in our required data
            data.Add(new DataDescription(typeof(ActionHeader), "Action"));

            // add required data based on the rule's folder
            if (GetEntityType(r) != null)
            {
                // This name has to match the DataPair name that IsAllowed uses for the same value.
                data.Add(new DataDescription(GetEntityType(r), "Entity"));
            }

            if (GetExtensionType(r) != null)
            {
                data.Add(new DataDescription(GetExtensionType(r), "EntityExtension"));
            }

            if (GetFlowExtensionType(r) != null)
            {
                data.Add(new DataDescription(GetFlowExtensionType(r), "FlowEntityExtension"));
            }

            return data.ToArray();
        }

        /// <summary>
        /// Maps the folder's extension to the Entity type. An entity-actions folder gives the type
        /// named by its TypeName, or, when that type derives from AbstractEntityExtensionData, the
        /// EntityType of its ExtensionForTypeAttribute, which is null if the attribute is missing.
        /// Flow-execution and folder-behavior folders give Folder. A missing folder, extension or
        /// TypeName gives null, and a null rule throws.
        /// </summary>
        internal Type GetEntityType(Rule r)
        {
            if (r == null)
            {
                throw new LoggedException("flow not specified");
            }

            Folder f = FolderService.Instance.GetByID(new SystemUserContext(), r.FolderId);

            if (f == null)
            {
                return null;
            }

            if (f.ExtensionData == null)
            {
                return null;
            }

            if (f.ExtensionData is EntityActionsFolderExtention)
            {
                EntityActionsFolderExtention eaExt = f.GetExtensionData<EntityActionsFolderExtention>();
                if (eaExt != null && eaExt.TypeName != null)
                {
                    // If the name doesn't resolve, IsAssignableFrom(null) is false, so the null
                    // type is returned as it is.
                    Type entityType = TypeUtilities.FindTypeByFullName(eaExt.TypeName);

                    if (typeof(AbstractEntityExtensionData).IsAssignableFrom(entityType))
                    {
                        ExtensionForTypeAttribute efta = entityType.GetCustomAttribute<ExtensionForTypeAttribute>();
                        if (efta == null)
                        {
                            return null;
                        }

                        return efta.EntityType;
                    }

                    // A type that isn't an extension data class is itself the entity type.
                    return entityType;
                }
            }
            else if (f.ExtensionData is FlowExecutionExtensionActionsFolderExtention)
            {
                return typeof(Folder);
            }
            else if(f.ExtensionData is FolderBehaviorActionsFolderExtention)
            {
                return typeof(Folder);
            }

            return null;
        }

        /// <summary>
        /// Gives the EntityExtension type. For an entity-actions folder this is the TypeName type
        /// only when it derives from AbstractEntityExtensionData, otherwise null. A flow-execution
        /// folder gives FlowTrackingFolderData, and folder-behavior folders and every other case
        /// give null. A null rule throws.
        /// </summary>
        internal Type GetExtensionType(Rule r)
        {
            if (r == null)
            {
                throw new LoggedException("flow not specified");
            }

            Folder f = FolderService.Instance.GetByID(new SystemUserContext(), r.FolderId);

            if (f == null)
            {
                return null;
            }

            if (f.ExtensionData == null)
            {
                return null;
            }

            if (f.ExtensionData is EntityActionsFolderExtention)
            {
                EntityActionsFolderExtention eaExt = f.GetExtensionData<EntityActionsFolderExtention>();
                if (eaExt != null && eaExt.TypeName != null)
                {
                    Type entityType = TypeUtilities.FindTypeByFullName(eaExt.TypeName);

                    if (typeof(AbstractEntityExtensionData).IsAssignableFrom(entityType))
                    {
                        return entityType;
                    }

                    return null;
                }
            }
            else if (f.ExtensionData is FlowExecutionExtensionActionsFolderExtention)
            {
                return typeof(FlowTrackingFolderData);
            }
            else if(f.ExtensionData is FolderBehaviorActionsFolderExtention)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Only a flow-execution actions folder gives a FlowEntityExtension type, resolved from its
        /// TypeName; all other folders give null.
        /// </summary>
        internal Type GetFlowExtensionType(Rule r)
        {
            if (r == null)
            {
                throw new LoggedException("flow not specified");
            }

            Folder f = FolderService.Instance.GetByID(new SystemUserContext(), r.FolderId);

            if (f == null)
            {
                return null;
            }

            if (f.ExtensionData == null)
            {
                return null;
            }

            if (f.ExtensionData is EntityActionsFolderExtention)
            {
                return null;
            }
            else if (f.ExtensionData is FlowExecutionExtensionActionsFolderExtention)
            {
                var data = f.GetExtensionData<FlowExecutionExtensionActionsFolderExtention>();
                if(data != null && data.TypeName != null)
                {
                    return TypeUtilities.FindTypeByFullName(data.TypeName);

                }


            }
            else if(f.ExtensionData is FolderBehaviorActionsFolderExtention)
            {
                return null;
            }

            return null;
        }


        static Log log = new Log("Action Visibility Rule");
        /// <summary>
        /// Returns false when an enabled rule in the list returns boolean true for this entity and
        /// action, and true otherwise. Rules run in list order, and the loop stops at the first one
        /// that hides the action, so later rules are not evaluated.
        /// </summary>
        public static bool IsAllowed(IPlatformEntity entity, ActionHeader action, List<ElementRegistration> rules)
        {
            // A null or empty rule list shows everything. Administrators also skip filtering when
            // the DoNotFilterAdmin designer setting is on.
            if (rules == null || rules.Count == 0)
                return true;
            else if (ModuleSettingsAccessor<DesignerSettings>.GetSettings().DoNotFilterAdmin && UserContextHolder.GetCurrent().GetAccount().IsAdministrator())
                return true;

            // create the state
            DataPair[] data = null;

            // The inputs mirror ProcessInputDeclaration. An entity whose extension is
            // FlowTrackingFolderData with its own nested extension gets all four names, and an
            // entity with any other extension gets three. Anything else, including an entity that
            // isn't an AbstractEntity or is null, gets only Entity and Action.
            if (entity is AbstractEntity && (entity as AbstractEntity).ExtensionData != null &&
                (entity as AbstractEntity).ExtensionData is FlowTrackingFolderData &&
                ((entity as AbstractEntity).ExtensionData as FlowTrackingFolderData).ExtensionData != null)
            {
                data = new DataPair[] { new DataPair("Entity", entity), 
                                        new DataPair("EntityExtension", (entity as AbstractEntity).ExtensionData),
                                        new DataPair("FlowEntityExtension", ((entity as AbstractEntity).ExtensionData as FlowTrackingFolderData).ExtensionData),
                                        new DataPair("Action", action )};
            }
            else if (entity is AbstractEntity && (entity as AbstractEntity).ExtensionData != null)
            {
                data = new DataPair[] { new DataPair("Entity", entity), 
                                        new DataPair("EntityExtension", (entity as AbstractEntity).ExtensionData),
                                        new DataPair("Action", action )};

            }
            else
            {
                data = new DataPair[] { new DataPair("Entity", entity), 
                                                        new DataPair("Action", action )};

            }

            // run all of the rules. Return false at the first rule that filters out the action (will not run rest)
            foreach (ElementRegistration rule in rules)
            {
                Rule r = RuleEngine.LoadRuleByID(rule.ComponentRegistrationId);
                // A rule whose enablement check fails for this data is skipped rather than counted
                // as filtering.
                if (r.IsEnabledAllRules(new FlowStateData(data)))
                {
                    // Only a boxed bool equal to true hides the action; null, false or a result of
                    // any other type lets the loop go on.
                    object result = false;
                    result = RuleEngine.RunRule(rule.ComponentRegistrationId, data);

                    if (result != null && result is bool && (bool)result == true)
                    {
                        log.Debug("'" + action.Name + "' filtered out (hidden) by '" + r.Name + "' for User: '" + UserContextHolder.GetTopNonSystemUserContext()?.GetAccount()?.EmailAddress + "'");
                        return false;
                    }
                }

            }
            // Reached when every rule was disabled or returned something other than true.
            return true;
        }
    }
}
