/*
 * Drives the Data Filters folder. Its action list offers one Add Data Rule editor plus any
 * navigation actions already proposed. Saving that editor stores a new element registration that
 * holds a rule using the data filter rule behavior.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.ToolboxFilter
{
    public class DataFilterFolderBehavior : DesignerProjectFolder
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Replaces the proposed list instead of extending it: only proposed
            // NavigateToFolderAction entries are kept, and they come after the add action.
            return new BaseActionType[] 
            {
                new EditObjectAction(typeof(DataFilterRuleExtensionData), "Add Data Rule", "New Data Rule", null, "Name", new DataFilterRuleExtensionData(folder.FolderID), CreateDataRule) 
                {
                    DisplayType = ActionDisplayType.Primary,
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
            }.Concat(proposedActions.Where(a => a is NavigateToFolderAction)).ToArray();
            
        }

        /// <summary>
        /// Save callback of the Add Data Rule editor; obj is the edited
        /// DataFilterRuleExtensionData, which was created with this folder's id.
        /// </summary>
        private void CreateDataRule(AbstractUserContext usercontext, object obj)
        {
            ElementRegistration element = (obj as DataFilterRuleExtensionData).GetEntity() as ElementRegistration;

            Rule rule = new Rule();
            rule.SetRuleBehaviorType(typeof(DataFilterRuleBehavior));

            // Marks the registration as a rule and gives it a fresh GUID as its component id
            // before it is saved.
            element.ElementAttribute = new ElementType[] { ElementType.Rule };
            element.ComponentRegistrationId = Guid.NewGuid().ToString();

            // Saves under a new system user context rather than the caller's, with the serialized
            // rule as configuration data.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), element, WritableHelper.Write(rule));
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

        public override string FolderBehaviorName
        {
            get
            {
                return "Data Filters";
            }
        }
    }
}
