/*
 * Defines folders that carry typed extension data FD and are tied to a behavior type FB. Create
 * builds a Folder, optionally sets its description and data, records FB's full type name as the
 * folder's behavior type, and saves it. FetchData reads the typed data back by folder id.
 * SaveFolderWithData replaces the data and saves again. DeleteFolderWithData is a plain delete by
 * id.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using System.ServiceModel;
using System.Web;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Interface for all of the custom exception folders.
    /// </summary>
    public interface IExtensibleFolderService<FD> : IFolderService where FD: AbstractEntityExtensionData
    {
        /// <summary>
        /// Returns the methods you can call on this folder
        /// </summary>
        BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext gatewayContext);

        /// <summary>
        /// Creates a folder with the data. 
        /// </summary>
        string Create(AbstractUserContext context, string name, string description, string parentFolderID, FD data);

        /// <summary>
        /// Returns the data for the folder.
        /// </summary>
        FD FetchData(AbstractUserContext context, string folderEntityID);
        
        /// <summary>
        /// Deletes the folder.
        /// </summary>
        void DeleteFolderWithData(AbstractUserContext context, string folderEntityID);

        /// <summary>
        /// Stores the folder data
        /// </summary>
        void SaveFolderWithData(AbstractUserContext context, string folderEntityID, FD data);
    }

    [RegisterUser]
    public class BaseExtensibleFolderService<FD, FB> : FolderService, IExtensibleFolderService<FD> 
        where FD : AbstractEntityExtensionData, new() 
        where FB : IFolderBehavior, new() 
    {
        /// <summary>
        /// This service offers no create actions.
        /// </summary>
        public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            return new BaseActionType[0];
        }

        public virtual string Create(AbstractUserContext context, string name, string description, string parentFolderID, FD data)
        {
            // The folder is created under parentFolderID and the ID is returned after Save.
            Folder folder = new Folder(name, parentFolderID);

            // An empty or null description leaves the folder's default description in place.
            if (!string.IsNullOrEmpty(description))
                folder.EntityDescription = description;

            // Null data leaves the extension data unset rather than clearing it.
            if (data != null)
                folder.ExtensionData = data;

            // Stores FB by its full type name, so the behavior is linked to the folder by name.
            folder.FolderBehaviorType = typeof(FB).FullName;

            Save(context, folder);

            return folder.FolderID;
        }

        public FD FetchData(AbstractUserContext context, string folderEntityID)
        {
            // A missing folder yields null rather than throwing.
            Folder folder = GetByID(context, folderEntityID);
            if (folder != null)
                return folder.GetExtensionData<FD>();

            return null;
        }

        public void DeleteFolderWithData(AbstractUserContext context, string folderEntityID)
        {
            Delete(context, folderEntityID);
        }

        public void SaveFolderWithData(AbstractUserContext context, string folderEntityID, FD data)
        {
            // Looks the folder up through the shared FolderService.Instance, not through this
            // service instance.
            Folder f = FolderService.Instance.GetByID(context, folderEntityID);
            // Null data keeps the existing extension data, and the folder is saved again
            // unchanged.
            if (data != null)
                f.ExtensionData = data;

            Save(context, f);
        }
        

        /// <summary>
        /// An empty override with no base call, so FolderService's Initialize does not run for this
        /// service.
        /// </summary>
        public override void Initialize()
        {
        }
    }
}
