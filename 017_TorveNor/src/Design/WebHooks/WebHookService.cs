/*
 * Folder-based service for WebHookTrigger entities, registered under IWebHookService and guarded
 * by PortalAdministratorModuleRight. Initialize looks up the two built-in assignment triggers by
 * their fixed folder ids and creates only the missing ones, each enabled and given the same ten
 * data definitions, so existing triggers keep their settings. SaveWebHookTrigger stores a trigger
 * as the ExtensionData of its folder and saves that folder with the current user context, which is
 * how WebHookHelper later finds it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.WebHooks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.WebHooks
{
    [AutoRegisterService("WebHookService", typeof(IWebHookService))]
    [RegisterUser]
    public class WebHookService : SecuredBaseExtensibleFolderService<WebHookTrigger, WebHookTriggerFolderBehavior, PortalAdministratorModuleRight>, IWebHookService
    {
        public override void Initialize()
        {
            WebHookTrigger createdTrigger = WebHookHelper.GetTrigger(WebHookConstants.ASSIGNMENT_CREATED_WEBHOOK_ID);
            WebHookTrigger completeTrigger = WebHookHelper.GetTrigger(WebHookConstants.ASSIGNMENT_COMPLETE_WEBHOOK_ID);

            if (createdTrigger == null)
            {
                SaveWebHookTrigger(new WebHookTrigger(true)
                {
                    Name = "Assignment Created",
                    Enabled = true,
                    DataDefinitions = GetAssignmentDataDefinitions()
                }, WebHookConstants.ASSIGNMENT_CREATED_WEBHOOK_ID);
            }

            if (completeTrigger == null)
            {
                completeTrigger = new WebHookTrigger(true)
                {
                    Name = "Assignment Complete",
                    Enabled = true,
                    DataDefinitions = GetAssignmentDataDefinitions()
                };
                SaveWebHookTrigger(completeTrigger, WebHookConstants.ASSIGNMENT_COMPLETE_WEBHOOK_ID);
            }

        }

        /// <summary>
        /// Reuses the folder the trigger already belongs to, or creates one under the webhooks
        /// folder with WebHookTriggerFolderBehavior. The folder id is set only when newFolderId
        /// differs from the empty default, which lets Initialize pin the built-in triggers to their
        /// constant ids.
        /// </summary>
        public static Folder SaveWebHookTrigger(WebHookTrigger webHookTrigger, string newFolderId = "")
        {
            Folder wh = webHookTrigger.GetEntity<Folder>();
            if (wh == null)
            {
                wh = new Folder
                {
                    FolderBehaviorType = typeof(WebHookTriggerFolderBehavior).FullName,
                    EntityName = webHookTrigger.Name,
                    EntityFolderID = "WEBHOOKS FOLDER ID"
                };
            }
            wh.ExtensionData = webHookTrigger;
            if (newFolderId != "")
            {
                wh.FolderID = newFolderId;
            }
            FolderService.Instance.Save(UserContextHolder.GetCurrent(), wh);
            return wh;
        }

        /// <summary>
        /// Ten nullable definitions: the four date fields are DateTime, and the other six are
        /// string.
        /// </summary>
        private PlaceholderData[] GetAssignmentDataDefinitions()
        {
            var placeholder = new List<PlaceholderData>();
            placeholder.Add(CreateStringDataDef("TaskName", typeof(string)));
            placeholder.Add(CreateStringDataDef("TaskDescription", typeof(string)));
            placeholder.Add(CreateStringDataDef("Priority", typeof(string)));
            placeholder.Add(CreateStringDataDef("Tags", typeof(string)));
            placeholder.Add(CreateStringDataDef("StartDate", typeof(DateTime)));
            placeholder.Add(CreateStringDataDef("WarnDate", typeof(DateTime)));
            placeholder.Add(CreateStringDataDef("LateDate", typeof(DateTime)));
            placeholder.Add(CreateStringDataDef("ExpirationDate", typeof(DateTime)));
            placeholder.Add(CreateStringDataDef("EmailAddress", typeof(string)));
            placeholder.Add(CreateStringDataDef("AssignmentId", typeof(string)));
            return placeholder.ToArray();
        }

        /// <summary>
        /// Despite its name, this passes the given type to QuameVex for DataType, whatever that
        /// type is; every definition allows null.
        /// </summary>
        private PlaceholderData CreateStringDataDef(string name, Type type)
        {
            return new PlaceholderData
            {
                CanBeNull = true,
                DataName = name,
                DataType = new QuameVex(type)
            };
        }
    }
}
