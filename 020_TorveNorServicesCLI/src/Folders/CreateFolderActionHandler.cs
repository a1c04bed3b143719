/*
 * Creates a folder, or with -update saves changes to an existing one. The parent comes from
 * -parent (a path), -parentid, or the folder passed to SetEntityID, and the folder goes at the
 * root when none of these gives a parent. Execute first resolves the parent into entityFolderId,
 * then looks for an existing folder by -id and, failing that, by name under that parent or among
 * root folders. A match without -update is an error. Otherwise the found or new Folder gets its
 * fields set and is passed to Save, and the outcome is written to output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Decisions.CLI.UI;
using Decisions.CLI.UI.Interfaces;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.CLI.Folders
{
    public class CreateFolderActionHandler:ICLIEntityAction
    {
        #region Vars

        /// <summary>
        /// Both the logger and the folder service client are static, so every handler instance
        /// shares them.
        /// </summary>
        private static readonly Log log = new Log(typeof (CreateFolderActionHandler));
        private static readonly FolderServiceClient folderService = new FolderServiceClient();
        private const string ARG_NAME = "name";
        private const string ARG_BEHAVIOR_TYPE = "behaviortype";
        private const string ARG_ID = "id";
        private const string ARG_PARENT = "parent";
        private const string ARG_PARENT_ID = "parentid";
        private const string ARG_UPDATE = "update";

        private AbstractUserContext userContext;
        /// <summary>
        /// Holds the parent folder ID. SetEntityID sets it for Folder entities, and Execute
        /// overwrites it when -parent or -parentid is given, so the value stays on the instance for
        /// later calls.
        /// </summary>
        public string entityFolderId;

        #endregion

        #region ICLIEntityAction

        public void SetEntityAction(BaseActionType action)
        {
        }

        public void SetEntityID(string entityId, string entityClassName)
        {
            // IDs of non-folder entities are ignored, which leaves any earlier value in place.
            if (entityClassName == typeof(Folder).FullName)
                entityFolderId = entityId;
        }

        public void SetUserContext(AbstractUserContext userContext)
        {
            // A null context is rejected here rather than failing inside a later service call.
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            this.userContext = userContext;
        }

        public void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            // Only the Argument object is null-checked; a present argument whose Val is null
            // behaves the same as an absent one.
            string folderId = args.ContainsKey(ARG_ID) && args[ARG_ID] != null? args[ARG_ID].Val : null;
            string name = args.ContainsKey(ARG_NAME) && args[ARG_NAME] != null ? args[ARG_NAME].Val : null;
            string parentPath = args.ContainsKey(ARG_PARENT) && args[ARG_PARENT] != null ? args[ARG_PARENT].Val : null;
            string parentId = args.ContainsKey(ARG_PARENT_ID) && args[ARG_PARENT_ID] != null ? args[ARG_PARENT_ID].Val : null;
            string behaviorType = args.ContainsKey(ARG_BEHAVIOR_TYPE) && args[ARG_BEHAVIOR_TYPE] != null ? args[ARG_BEHAVIOR_TYPE].Val : null;
            

            // -name is the only required argument; it names the folder and drives the lookup when
            // -id finds nothing.
            if (name == null)
            {
                log.LogError(null, "argument -name must be specified");
                throw new Exception("argument -name must be specified");
            }

            // -parent and -parentid are mutually exclusive; with neither, entityFolderId keeps
            // whatever SetEntityID stored.
            if (parentPath != null && parentId != null)
            {
                log.LogError(null, "arguments -parent and -parentid cannot be both specified");
                throw new Exception("arguments -parent and -parentid cannot be both specified");
            }

            if (parentPath != null)
            {
                log.LogDebug(null, "checking if path '{0}' exists",parentPath);
                Folder parentFolder;
                try
                {
                    // The path is resolved by the folder service; a null result and a null
                    // FolderID are reported as separate errors below.
                    parentFolder = folderService.GetFolderByPath(userContext, parentPath);
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, string.Format("error getting parent folder '{0}'", parentPath));
                    throw new Exception(string.Format("error getting parent folder '{0}'", parentPath), ex);
                }

                if (parentFolder == null)
                {
                    log.LogError(null, string.Format("parent folder '{0}' does not exists", parentPath));
                    throw new Exception(string.Format("parent folder '{0}' does not exists", parentPath));
                }
                if (parentFolder.FolderID == null)
                {
                    log.LogError(null, string.Format("FolderID of parent folder '{0}' is null", parentPath));
                    throw new Exception(string.Format("FolderID of parent folder '{0}' is null", parentPath));
                }
                this.entityFolderId = parentFolder.FolderID;

            }
            else if(parentId != null)
            {
                log.LogDebug(null, "checking if folder id = '{0}' exists", parentId);
                // For -parentid only existence is checked; the ID itself becomes the parent
                // without the folder being fetched.
                bool exists = folderService.Exists(userContext, parentId);

                if (!exists)
                {
                    log.LogError(null, string.Format("parent folder id = '{0}' does not exists", parentId));
                    throw new Exception(string.Format("parent folder id = '{0}' does not exists", parentId));
                }
                this.entityFolderId = parentId;
            }
                
            
            Folder folder = null;
            bool folderExists = false;
            // folderExists records that the match came from -id, which selects the id-specific
            // error message further down.
            if (folderId != null)
            {
                log.LogDebug(null, "getting folder with id = '{0}'", folderId);
                
                try
                {
                    folder = folderService.GetByID(userContext, folderId);
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, string.Format("error getting folder with id = '{0}'", folderId));
                    throw new Exception(string.Format("error getting folder with id = '{0}'", folderId), ex);
                }
                if (folder != null)
                    folderExists = true;
            }
            // When -id is absent or names no folder, the lookup falls back to the name: among root
            // folders if no parent is known, otherwise among the parent's children.
            if (folder == null)
            {
                log.LogDebug(null, "folder with id = '{0}' does not exists", folderId);
                if (this.entityFolderId == null)
                {
                    log.LogDebug(null, "looking for root folder. name = '{0}'", name);
                    try
                    {
                        folder = folderService.GetRootFolderByName(userContext, name);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(null, ex, string.Format("error getting root folder by name '{0}'", name));
                        throw new Exception(string.Format("error getting root folder by name '{0}'", name), ex);
                    }
                }
                else
                {
                    log.LogDebug(null, "looking for folder. entityFolderId = '{0}', name = '{1}'", entityFolderId,name);
                    try
                    {
                        folder = folderService.GetFolderByParentIDAndName(userContext, entityFolderId, name);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(null, ex, string.Format("error getting folder by parent id '{0}' and name '{1}'", entityFolderId, name));
                        throw new Exception(string.Format("error getting folder by parent id '{0}' and name '{1}'", entityFolderId, name), ex);
                    }
                }
                
            }
            bool update;
            // A folder found without -update throws, with a message naming the id, the root name,
            // or the parent and name. A folder found with -update is saved as an update, and when
            // no folder is found a new Folder is created.
            if (folder != null)
            {
                log.LogDebug(null, "folder found. folder id = '{0}'", folder.FolderID ?? "<NULL>");

                if (!args.ContainsKey(ARG_UPDATE))
                {
                    if (folderExists)
                    {
                        log.LogError(null, string.Format("folder with id '{0}' already exists", folderId));
                        throw new Exception(string.Format("folder with id '{0}' already exists", folderId));
                    }
                    if (entityFolderId == null)
                    {
                        log.LogError(null, String.Format("root folder with name '{0}' already exists", name));
                        throw new Exception(string.Format("root folder with name '{0}' already exists", name));
                    }
                    else
                    {
                        log.LogError(null, String.Format("folder with entityFolderId '{0}' and name '{1}' already exists", entityFolderId, name));
                        throw new Exception(string.Format("folder with entityFolderId '{0}' and name '{1}' already exists", entityFolderId, name));
                    }
                }
                else
                    update = true;
            }
            else
            {
                log.LogDebug(null, "folder not found. creating new instance.");
                folder = new Folder();
                update = false;
            }

            // The same field assignments serve both create and update, so an update overwrites the
            // name every time but changes the behavior type or parent only when they are known. A
            // given -id is written to FolderID even on a folder that was found by name.
            folder.EntityName = name;
            if (folderId != null)
                folder.FolderID = folderId;
            if (behaviorType != null)
                folder.FolderBehaviorType = behaviorType;

            if (entityFolderId != null)
                folder.EntityFolderID = this.entityFolderId;

            log.LogDebug(null, "saving folder...");
            try
            {
                // Save is used for both cases; which one happened is tracked only locally, by
                // update, for the message below.
                folderService.Save(userContext, folder);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, string.Format("error saving folder name = '{0}'", name));
                throw new Exception(string.Format("error saving folder name = '{0}'", name), ex);
            }

            output.WriteLine("folder '{0}' successfully {1}",folder.EntityName, update? "updated":"created");
        }
        

        public string GetUsage()
        {
            return "createfolder -name <name> [-id <id>] [-parent <path> | -parentid <id>] [-behaviortype <classname>]";
        }

        public string Name
        {
            get { return "createfolder"; }
        }

        #endregion
    }
}
