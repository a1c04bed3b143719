/*
 * Provides flow-step methods that duplicate designer content. One deep-copies a whole designer
 * project folder, and the other copies a single flow into a chosen folder. Both need a current
 * user context from UserContextHolder and throw LoggedException when there is none.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
	[ShapeImageAndColorProvider(null, "flow step images|flow_data.svg")]
	[AutoRegisterMethodsOnClass(true, "System", "Advanced", "Studio")]
    public class TorsaBexSteps
    {
        public void CloneDesignerProject(
            [FolderPickerEditor()] string folderId
        )
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (userContext == null)
            {
                throw new LoggedException(@"No user present to run this flow step");
            }
            var folderSevice = FolderService.Instance;
            // The source folder is looked up under the current user to get its name and
            // EntityFolderID for the copy.
            var folderBeingCopied = folderSevice.GetByID(userContext, folderId);
            // The copy's name is built from the source name, so a folder named "Sales" yields
            // "Copy of Sales". The call passes the source folder's EntityFolderID and null for the
            // last two arguments.
            FlowUtilitiesCore.DeepCopyDesignerProject(folderId, "Copy of " + folderBeingCopied.FolderName, folderBeingCopied.EntityFolderID, null, null);
        }

        public string CopyFlow(
            string flowId,
            string newName,
            [FolderPickerEditor] string desinationFolderId
        )
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (userContext == null)
            {
                throw new LoggedException(@"No user present to run this flow step");
            }
            // The null-conditional operator returns null when Copy yields no registration;
            // otherwise it returns the new ComponentRegistrationId.
            return ElementRegistrationUtils.Copy(userContext, flowId, desinationFolderId, newName, null)?.ComponentRegistrationId;
        }

        protected ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
    }
}
