/*
 * Stores one local project's repository state as an ORM entity and builds the actions a user can
 * run on that project. GetEntityActions turns the row's ModuleName and BranchName into inputs for
 * the checkin, checkout, branch-change and log flows. It also wraps the two remove operations in
 * yes/no confirmations that call DesignerRepositoryClientService.Instance. The entity's
 * description and short name both come from ModuleName.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;

using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Timers;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Client.Service
{
    [ORMEntity]
    public class ModuleClientInfo : BaseORMEntity, IPlatformEntity
    {
        [ORMPrimaryKeyField]
        public string Id { get; set; }
        [ORMField, ORMFieldIndex("moduleNameIndex", true)]
        public string ModuleName { get; set; }
        [ORMField]
        public string BranchName { get; set; }
        [ORMField]
        public string RevisionId { get; set; }
        [ORMField]
        public DateTime? LastCheckinDate { get; set; }
        [ORMField]
        public DateTime? LastCheckoutDate { get; set; }

        /// <summary>
        /// Builds a new list on every call and reads neither userContext nor types, so each request
        /// gets the same six actions.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Each flow action captures ModuleName and BranchName when the list is built; editing
            // the entity later does not change actions already returned.
            actions.Add(new RunFlowWithDataAction("Checkin Project ", "Commit", "", "5f548e9e-6777-11e5-bf2d-d850e6bbcdbe", new DataPair[] { new DataPair("moduleName", ModuleName), new DataPair("branchName", BranchName) }, false)
            {
                Order = 1
            });
            // parentFolderId is passed as the literal string CLIENT_REPOSITORY_FOLDER_ID, exactly
            // as written here.
            actions.Add(new RunFlowWithDataAction("Checkout Project", "Update", "", "2fe4baff-522b-11e5-bf23-d850e6bbcdbe", new DataPair[] {new DataPair("parentFolderId", "CLIENT_REPOSITORY_FOLDER_ID"), new DataPair("moduleName", ModuleName), new DataPair("branchName", BranchName)}, false)
            {
                Order = 2
            });
            // Unlike the other flow actions, Change Branch sends no branchName, only the parent
            // folder and module name.
            actions.Add(new RunFlowWithDataAction("Change Branch", "Change Branch", "", "b5f3c86a-0064-4f87-81dc-ca8f69cd694a", new DataPair[] { new DataPair("parentFolderId", "CLIENT_REPOSITORY_FOLDER_ID"), new DataPair("moduleName", ModuleName) }, false)
            {
                Order = 3
            });
            actions.Add(new RunFlowWithDataAction("Show Log", "Show Log", "", "ed8fa3a6-a327-11e5-bf55-d850e6bbcdbe", new DataPair[] { new DataPair("moduleName", ModuleName), new DataPair("branchName", BranchName) }, false)
            {
                Order = 4
            });
            // The lambda removes the item identified by the context and id the action passes to
            // it, not by this entity's fields; the two yes/no actions set no Order.
            actions.Add(new YesNoAction("Remove Project", "Remove Project from both the server and the client",
                                        new InvokeServiceMethod((context, id) =>
                                        {
                                            DesignerRepositoryClientService.Instance.RemoveModule(context, id);
                                        }), "Remove Project", 
                "[WARNING] This project will be removed from both the Client and the Server. Are you sure?"));
            // Same prompt title as the full removal, but the lambda calls RemoveModuleLocalOnly
            // instead of RemoveModule.
            actions.Add(new YesNoAction("Remove Project Locally", "Remove Project from the client only", 
                                        new InvokeServiceMethod((context, id) =>
                                        {
                                            DesignerRepositoryClientService.Instance.RemoveModuleLocalOnly(context, id);
                                        }), "Remove Project", 
                "[WARNING] This project will be removed from the Client. If it exists on a Repository, that project will remain. Are you sure?"));
            
            return actions.ToArray();
        }

        /// <summary>
        /// Description and short name are identical, and both are null while ModuleName is unset.
        /// </summary>
        public string GetEntityDescription()
        {
            return ModuleName;
        }

        public string GetEntityShortName()
        {
            return ModuleName;
        }
    }
}
