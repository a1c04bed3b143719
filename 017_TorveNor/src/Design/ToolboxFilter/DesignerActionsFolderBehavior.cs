/*
 * Sets up the designer project folder that feeds the designer toolbox. When actions are requested
 * for a folder, it keeps a few of the proposed actions and appends a fixed set of flow-creation
 * actions, one for each designer behavior type. Element registrations are routed to a memory cache
 * configuration. After every save or delete of a folder entity, the base handling runs first and
 * then the designer-actions cache is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.ToolboxFilter
{
    public class DesignerActionsFolderBehavior : DesignerProjectFolder
    {
        /// <summary>
        /// Builds the result from two filtered passes over proposedActions, followed by eleven
        /// CreateFlowAction entries in a fixed order. The returned array is new on every call, and
        /// the entries appear in the order they are added here.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();

            // Keeps only the proposed actions in the "Manage" category, then adds every proposed
            // action that is a NavigateToFolderAction, whatever its category.
            result.AddRange(proposedActions.Where(a => a.Category == "Manage"));
            result.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));

            // Each CreateFlowAction names the behavior class by its FullName string rather than by
            // a Type, so renaming the behavior class or moving it to another namespace changes the
            // string placed here. This is the only entry with Order 1, so within the "Flow"
            // category it sorts ahead of "Flow Step Action", which has Order 2.
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow Action",
                Category = "Flow",
                Order = 1,
                BaseName = "Flow Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowDesignerActionBehavior).FullName
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow Step Action",
                Category = "Flow",
                Order = 2,
                BaseName = "Flow Step Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowStepDesignerActionBehavior).FullName,
            });
            // This entry and the next four are the event variants. They share Category "Flow" and
            // SubCategory "Events", and all five use Order 2.
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow After Save",
                Category = "Flow",
                SubCategory = "Events",
                Order = 2,
                BaseName = "Flow After Save",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowDesignerAfterSaveBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow Before Save",
                Category = "Flow",
                SubCategory = "Events",
                Order = 2,
                BaseName = "Flow Before Save",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowDesignerBeforeSaveBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow On Load",
                Category = "Flow",
                SubCategory = "Events",
                Order = 2,
                BaseName = "Flow On Load",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowDesignerOnLoadBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow Add Step",
                Category = "Flow",
                SubCategory = "Events",
                Order = 2,
                BaseName = "Flow Add Step",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowStepAddedBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Flow Add Connection",
                Category = "Flow",
                SubCategory = "Events",
                Order = 2,
                BaseName = "Flow Add Connection",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FlowStepConnectionAddedBehavior).FullName,
            });
            // Rule, Report, Form and Page actions set no Category or SubCategory, so those
            // properties keep whatever default CreateFlowAction gives them.
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Rule Action",
                Order = 2,
                BaseName = "Rule Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(RuleDesignerActionBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Report Action",
                Order = 2,
                BaseName = "Report Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(ReportDesignerActionBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Form Action",
                Order = 2,
                BaseName = "Form Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(FormDesignerActionBehavior).FullName,
            });
            result.Add(new ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
            {
                Name = "Page Action",
                Order = 2,
                BaseName = "Page Action",
                DisplayType = ActionDisplayType.Primary,
                FlowBehaviourType = typeof(PageDesignerActionBehavior).FullName,
            });

            return result.ToArray();
        }
        /// <summary>
        /// Only ElementRegistration is mapped to "Default.MemoryCache". Every other type falls
        /// through to the base class's choice.
        /// </summary>
        protected override string GetCacheConfigurationNameForType(Type t)
        {
            if (t == typeof(ServiceLayer.Services.ConfigurationStorage.ElementRegistration))
                return "Default.MemoryCache";
            return base.GetCacheConfigurationNameForType(t);
        }
        public override void AfterDelete(AbstractFolderEntity folderEntity)
        {
            base.AfterDelete(folderEntity);
            // The cache is cleared after the base delete has run, so the cleared state follows the
            // completed change.
            DesignerActionsExtensions.ClearCache();

        }
        /// <summary>
        /// Mirrors AfterDelete: the base save runs first, and the designer-actions cache is cleared
        /// afterwards.
        /// </summary>
        public override void AfterSave(AbstractFolderEntity folderEntity)
        {
            base.AfterSave(folderEntity);
            DesignerActionsExtensions.ClearCache();
        }
    }
    
}
