/*
 * Folder behavior for toolbox filter folders. It puts one primary Add Toolbox Rule prompt ahead of
 * the proposed navigation actions and drops all other proposed actions. Answering the prompt calls
 * CreateRule with the folder id and the typed name, which saves a new rule registration set to the
 * toolbox filter behavior.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.ToolboxFilter
{
    public class ToolboxFilterFolderBehavior : DesignerProjectFolder
    {
        public override string GetFolderShortTypeName(Folder f)
        {
            return "Toolbox Filters";
        }
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return (new BaseActionType[] { new GetStringAction("Add Toolbox Rule", null,CreateRule,
                "New Toolbox Rule", "Name", null, GetTextType.ShortText) { DisplayType = ActionDisplayType.Primary, OkActionName="ADD TOOLBOX RULE", CancelActionName=null }}  )
                .Concat( proposedActions.Where(a=>a is NavigateToFolderAction) )
                .ToArray();
        }
        /// <summary>
        /// The save runs under a new SystemUserContext rather than the caller's context. The
        /// registration gets a fresh GUID as its component id, is marked as a Rule element, and
        /// carries the serialized Rule as its configuration data.
        /// </summary>
        private void CreateRule(AbstractUserContext usercontext, string entityid, string answer)
        {
            Rule rule = new Rule();
            rule.SetRuleBehaviorType(typeof(ToolboxFilterRuleBehavior));
            ElementRegistration reg = new ElementRegistration();
            reg.ElementAttribute = new ElementType[] { ElementType.Rule };
            reg.EntityFolderID = entityid;
            reg.ComponentRegistrationId = Guid.NewGuid().ToString();
            reg.EntityName = answer;
            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), reg, WritableHelper.Write(rule));
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }
    }
}
