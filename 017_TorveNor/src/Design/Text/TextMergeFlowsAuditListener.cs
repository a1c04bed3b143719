/*
 * Queues a reload of the composite merge data factories when an audited change touches a flow
 * registration inside a text-merge flows folder or sub-folder, or such a folder itself. Events are
 * ignored while instance settings are unset or the instance is starting, and also for null
 * entities and views.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Text
{
    public class TextMergeFlowsAuditListener : IAuditListener
    {
        public void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type)
        {
            if (Settings.InstanceSettings == null || Settings.InstanceSettings.Status == InstanceStatus.Starting) return;
            if (entity == null || type == ChangeType.Viewed) return;

            var type1 = entity.GetType();
            // The full type names are compared, so only these exact types pass and subclasses do
            // not.
            if (type1.FullName == typeof(ElementRegistration).FullName || type1.FullName == typeof(Folder).FullName)
            {
                if (NeedToUpdateMergeDataFactories(entity))
                {
                    // The job is queued with the current time as its run time, so the reload
                    // happens when the job service runs it, not inside this audit callback.
                    ThreadJobService.AddToQueue(DateUtilities.Now(), new LoadMergeDataFactoriesJob());
                }
            }
        }

        private bool NeedToUpdateMergeDataFactories(IORMEntity entity)
        {
            var result = false;
            var elementRegistration = entity as ElementRegistration;
            // For a flow registration, the folder that decides is the one that holds it.
            if (elementRegistration != null && elementRegistration.ElementAttribute.Contains(ElementType.Flow))
            {
                var folder = elementRegistration.GetFolder();
                if(folder != null && FolderIsTextMergeFlowsFolder(folder))
                    result = true;
            }
            else
            {
                var folder = entity as Folder;
                if(folder != null && FolderIsTextMergeFlowsFolder(folder))
                    result = true;
            }
            return result;
        }

        private bool FolderIsTextMergeFlowsFolder(Folder folder)
        {
            // Both the root text-merge flows folder behavior and the sub-folder behavior count.
            return folder.FolderBehaviorType == typeof(TextMergeFlowsFolderBehavior).FullName || folder.FolderBehaviorType == typeof(TextMergeFlowsSubFolderBehavior).FullName;
        }
    }
}
