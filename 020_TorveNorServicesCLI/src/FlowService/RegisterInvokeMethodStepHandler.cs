/*
 * Registers a named invoke-method step (a class name plus a method name) in configuration storage,
 * or updates it if a step with that name is already in the target folder. Execute validates the
 * arguments, resolves the target folder and then asks configStorageClient either to update or to
 * create the step. The target is the system Components folder, or a subfolder path beneath it that
 * GetTargetFolderID walks and completes by creating any missing folders. SetUserContext must run
 * before Execute, because every service call passes userContext. The Components folder ID is
 * cached on the instance after its first lookup.
 */
using System;
using System.Collections.Generic;
using Decisions.CLI.UI;
using Decisions.CLI.UI.Interfaces;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.IO;

namespace TorveNor.Services.CLI.FlowService
{
    public class RegisterInvokeMethodStepHandler : ICLIEntityAction
    {
        private AbstractUserContext userContext;
        private string entityId;
        private string entityClassName;
        private string componentsFolderID;
        private readonly FolderServiceClient folderService = new FolderServiceClient();
        private readonly ConfigurationStorageServiceClient configStorageClient = new ConfigurationStorageServiceClient();
        private readonly Log log = new Log(typeof (RegisterInvokeMethodStepHandler));


        #region ICLIEntityAction

        public void SetEntityAction(BaseActionType action)
        {

        }

        #endregion

        public void SetEntityID(string entityId, string entityClassName)
        {
            // A null entityId is accepted silently and skips the folder-type check; a non-null ID
            // is accepted only for Folder entities and otherwise throws.
            if (entityId != null)
            {
                if (entityClassName != typeof(Folder).FullName)
                    throw new Exception("this action is mean to be executed only on folders");
                this.entityId = entityId;
                this.entityClassName = entityClassName;
            }
            
        }

        public void SetUserContext(AbstractUserContext userContext)
        {
            this.userContext = userContext;
        }

        public void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {

            string stepName = null;
            string methodClassName = null;
            string methodName = null;
            string folderPath = null;

            if (args.ContainsKey("name") && args["name"].Val != null)
                stepName = args["name"].Val;
            else
                throw new Exception("name was not specified");

            if (args.ContainsKey("classname") && args["classname"].Val != null)
                methodClassName = args["classname"].Val;
            else
                throw new Exception("classname was not specified");

            if (args.ContainsKey("method") && args["method"].Val != null)
                methodName = args["method"].Val;
            else
                throw new Exception("method was not specified");

            // -folder is optional: when it is absent the step goes straight into the Components
            // folder, but when it is present it must carry a value.
            if (args.ContainsKey("folder"))
            {
                folderPath = args["folder"].Val;
                if (folderPath == null)
                    throw new Exception("path was not specified");
            }

            
            string targetFolderID;

            // Both branches wrap lookup failures with the path or folder context, so the caller
            // sees one exception that names what failed.
            if (folderPath != null)
            {
                try
                {
                    targetFolderID = this.GetTargetFolderID(folderPath);
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                        log.LogError(null, ex, "error getting target folder for path " + folderPath);
                    throw new Exception("error getting target folder for path " + folderPath, ex);
                }
            }
            else
            {
                try
                {
                    targetFolderID = this.GetComponentsFolderID();
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                        log.LogError(null, ex, "error getting components folder id");
                    throw new Exception("error getting components folder id", ex);
                }
            }


            // The existing-step check is scoped to targetFolderID and the step name, and its
            // result decides between update and create.
            ElementRegistration registredStep = this.configStorageClient.FindConfigurationInFolderByNameAndClassName(userContext, targetFolderID, stepName, null);

            if (registredStep != null)
            {
                // -new is a presence-only flag: it turns an existing step into an error instead of
                // an update, and it has no effect when the step is absent.
                if (args.ContainsKey("new"))
                {
                    throw new Exception(string.Format("step element named '{0}' already exists in folder '{1}'",
                        stepName,
                        folderPath ?? targetFolderID));
                }

                // The update is addressed by the existing registration's ComponentRegistrationId
                // rather than by name.
                log.LogDebug(null, "updating step '{0}'. ClassName : {1}, Method :{2}", stepName, methodClassName, methodName);
                configStorageClient
                    .UpdateInvokeMethodStep(userContext, registredStep.ComponentRegistrationId, methodClassName, methodName, false);
            }
            else
            {
                log.LogDebug(null, "creating step '{0}'. ClassName : {1}, Method :{2}", stepName, methodClassName, methodName);
                string componentID = this.configStorageClient
                    .CreateInvokeMethodStep(userContext, stepName, methodClassName, methodName, false, targetFolderID);
                log.LogDebug(null, "step element successfully added with id = '{0}'", componentID);
            }
        }
        public string GetUsage()
        {
            return "registerinvokemethod [-new] -name <name> -classname <classname> -method <methodname> [-folder <relative path>]";
        }

        public string Name
        {
            get { return "registerinvokemethod"; }
        }


        /// <summary>
        /// Resolves the system Components folder once per handler instance and reuses the cached ID
        /// after that. A null result is turned into an error, so the cache is either unset or holds
        /// a non-null ID. Failures here are wrapped again by Execute's own catch.
        /// </summary>
        private string GetComponentsFolderID()
        {
            if (this.componentsFolderID == null)
            {
                if (log.IsDebugEnabled)
                    log.LogDebug(null, "getting Components folder id");

                try
                {
                    this.componentsFolderID = this.folderService.GetSystemFolderID(this.userContext, SystemFolder.Components);
                    if (this.componentsFolderID == null)
                        throw new Exception("returned Components folder id is null");
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                        log.LogError(null, ex, "error getting Components folder id");
                    throw new Exception("error getting Components folder id", ex);
                }
            }
            return this.componentsFolderID;
        }

        /// <summary>
        /// Maps a path relative to the Components folder, split on slashes or backslashes, to a
        /// folder ID, and creates any folders that do not exist yet. Splitting drops empty entries,
        /// so "/a//b/" gives [a, b], and an empty or all-separator path returns the Components
        /// folder ID itself.
        /// </summary>
        private string GetTargetFolderID(string folderPath)
        {
            string parentFolderID = this.GetComponentsFolderID();
            string[] segments = folderPath.Split(new char[2] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int index = 0;
            // Walks down through existing folders and stops at the first missing segment, leaving
            // index pointing at it.
            for (; index < segments.Length; ++index)
            {
                Folder existingFolder = this.folderService.GetFolderByParentIDAndName(this.userContext, parentFolderID, segments[index]);
                if (existingFolder == null)
                    break;
                parentFolderID = existingFolder.FolderID;
            }
            int indexStart = index;
            // Every remaining segment is created without a lookup, because its parent was just
            // created. Example: for a/b/c where only a exists, b is created under a, c is created
            // under b, and c's ID is returned.
            for (; indexStart < segments.Length; ++indexStart)
            {
                string newFolderParentID = parentFolderID;
                // A fresh GUID is generated for the new folder before the create call.
                // newFolderParentID keeps the previous level, so the GUID is passed alongside it
                // and then becomes the parent for the next segment.
                parentFolderID = Guid.NewGuid().ToString();
                if (this.log.IsDebugEnabled)
                    this.log.LogDebug(null, "adding new subfolder " + segments[indexStart]);

                try
                {
                    this.folderService.CreateSubFolder(this.userContext, parentFolderID, segments[indexStart], null, newFolderParentID);
                }
                catch (Exception ex)
                {
                    if (this.log.IsErrorEnabled)
                        this.log.LogError(null, ex, "error adding new subfolder " + segments[indexStart]);
                    throw new System.Exception("error adding new subfolder " + segments[indexStart], ex);
                }

            }
            return parentFolderID;
        }
    }
}
