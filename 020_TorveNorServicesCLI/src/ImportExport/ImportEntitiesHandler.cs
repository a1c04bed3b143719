/*
 * Imports entities from a local file through the import-export service, optionally into a given
 * folder. Execute reads the whole source file as bytes and passes it to the service. It uses the
 * folder-scoped call when a parent folder ID is known from -parentfolderid or, failing that, from
 * SetEntityID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Decisions.CLI.UI;
using Decisions.CLI.UI.Interfaces;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.CLI.ImportExport
{
    public class ImportEntitiesHandler : ICLIEntityAction
    {
        #region vars
        private const string PARENT_FOLDER_ID = "parentfolderid";
        private const string SOURCE = "source";
        private AbstractUserContext userContext;
        private Log log = new Log(typeof (ImportEntitiesHandler));
        private ImportExportServiceClient client = new ImportExportServiceClient();
        private string folderId;
        #endregion

        #region ICLIEntityAction
        public void SetEntityAction(BaseActionType action)
        {
            
        }
        #endregion

        public void SetEntityID(string entityId, string entityClassName)
        {
            // Only folder entities are remembered; they act as the default import target.
            if (entityClassName == typeof(Folder).FullName)
                folderId = entityId;
        }

        public void SetUserContext(AbstractUserContext userContext)
        {
            this.userContext = userContext;
        }

        public void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            // A missing or empty -source is rejected before any other argument is read.
            if (!args.ContainsKey(SOURCE) || string.IsNullOrEmpty(args[SOURCE].Val))
                throw new Exception("source file must be passed in");
            string sourcePath = args[SOURCE].Val;
            
            string parentId;
            // -parentfolderid takes priority over the folder from SetEntityID. An empty value is
            // rejected, but a null value is not caught and leads to the import without a folder
            // below.
            if (args.ContainsKey(PARENT_FOLDER_ID))
            {
                parentId = args[PARENT_FOLDER_ID].Val;
                if (parentId == String.Empty)
                    throw new Exception(string.Format("<folderId> must be specified for -{0} command", PARENT_FOLDER_ID));
            }
            else
            {
                parentId = folderId;
            }

            // Existence is checked before reading; the file is then loaded into memory in one
            // piece.
            if (!File.Exists(sourcePath))
                throw new Exception(string.Format("file '{0}' does not exists", sourcePath));

            log.LogDebug(null, string.Format("reading from file '{0}'", sourcePath));
            output.WriteLine(string.Format("reading from file '{0}'...", sourcePath));
            var xml = File.ReadAllBytes(sourcePath);

            // With no parent from either source, ImportEntity is called without a folder ID.
            if (parentId == null)
            {
                log.LogDebug(null, "importing entities");
                output.WriteLine("importing entities...");
                client.ImportEntity(userContext, xml);
            }
            else
            {
                log.LogDebug(null,  "importing entities into folder '{0}'", parentId);
                output.WriteLine(string.Format("importing entities into folder '{0}'...", parentId));
                client.ImportEntityInFolder(userContext, xml, parentId);
            }

            output.WriteLine("entities were successfully imported.");
        }

        public string GetUsage()
        {
            return "importentities -source <filePath> [-parentfolderid <folderId>]";
        }

        public string Name
        {
            get { return "importentities"; }
        }
    }
}
