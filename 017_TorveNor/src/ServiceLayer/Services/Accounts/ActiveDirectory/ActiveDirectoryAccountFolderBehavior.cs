using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    class ActiveDirectoryAccountFolderBehavior : AccountsFolder
    {
        /// <summary>
        /// Removes the base actions for creating accounts, adding subfolders and importing, since
        /// this folder holds directory accounts. A delete action is offered only when no directory
        /// server is registered for this folder's domain name and the folder holds no accounts.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<TorveNor.ServiceLayer.Actions.BaseActionType> result = new List<BaseActionType>(
                new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]) //gives list of base action types from folderbehavior, AccountsFolder()
                .Where(action => action.Name != "Add Account SubFolder") // drop action plug in from base selected by the filter "name"  accountsfolder()
                .Where(action => action.Name != "Create Account") // drop action plug in from base accounts folder
                .Where(action => action.GetType() != typeof(TorveNor.ServiceLayer.Services.ImportExport.ImportEntitiesAction)) //drop action plug in from import base
                .ToArray()
                );
            var settings = ModuleSettingsAccessor<ActiveDirectorySettings>.Instance; //get ad service settgins object
            if (settings != null)
            {
                // The folder is matched to a server registration by comparing its EntityName with
                // the server's DomainName.
                var server = settings.ActiveDirectoryServers.Where(a => a.DomainName == folder.EntityName).FirstOrDefault();//get AD server registratio that has same server domainname as current folder
                if (server == null)//AD setup not setup to have a specific folder for this registration
                {
                    ORM<Account> orm = new ORM<Account>();
                    // A fetch limited to one row is enough to find out whether any account is in
                    // the folder.
                    var entities = orm.Fetch(typeof(Account), new WhereCondition[]
                        {
                        new FieldWhereCondition(
                           "entity_folder_id",QueryMatchType.Equals,folder.FolderID
                           ) { FieldConverter = new KeyFieldConverter()}
                        }, 1, false);

                    // A null result means the lookup could not be made, not that the folder is
                    // empty, so no delete is offered in that case.
                    if (entities != null && entities.Length == 0)//if no accounts in this folder offer to delete it
                    {
                        result.Add(
                            new YesNoAction(
                                "Delete",//action name
                                "Delete folder",//Action Description
                                new InvokeServiceMethod(Delete),//command to invoke
                                "Delete Folder",//Yes/No Question Header for verification on delet
                                String.Format("Are you sure you want to delete {0}", folder.EntityName ?? "")//yes/no question for verification on delete
                                )
                            );
                    }
                }


            }
            return result.ToArray();
        }


        private void Delete(AbstractUserContext userContext, string entityId)
        {
            FolderService.Instance.Delete(userContext, entityId);
        }


        /// <summary>
        /// A folder added here is switched to this behavior, so subfolders get the same action
        /// filtering. Other entities are left to the accounts folder rules.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {

            if (folderEntity is Folder.Folder)
            {
                (folderEntity as Folder.Folder).FolderBehaviorType = typeof(ActiveDirectoryAccountFolderBehavior).FullName;
                return true;
            }
            else
            {
                return base.CanAddEntity(folderEntity);
            }
        }


        public override bool CanBeUnset()
        {
            return true;
        }
    }
}
