/*
 * Provides a text-input action that asks for a folder name and then creates a subfolder with that
 * name under a parent folder. The folder behavior type given to the constructor, or set later
 * through FolderBehaviorTypeName, goes to FolderService.CreateSubFolder. The callback gets the
 * parent folder ID and the typed name from the base action's serviceParamMethod.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// This action allows to create a sub folder with specific folder behavior
    /// </summary>
    [DataContract]
    public class AddSubFolderWithBehavior : GetStringAction
    {
        private string folderBehaviorTypeName;	//need to maintain a private variable to set/get in the trigger object
        private Log log = new Log("Service Layer");

        //this is the action constructor
        public AddSubFolderWithBehavior(string folderBehaviorTypeName, string name, string description, string category) :
            base(name, description, category, null, "Add Sub Folder", "Input Folder Name :", "", GetTextType.RequiredText)
        {
            // The callback is added with += to serviceParamMethod, which passes the parent folder
            // ID and the entered name.
            serviceParamMethod += AddSubFolderActionCallBack;
            this.folderBehaviorTypeName = folderBehaviorTypeName;
            // Empty input is refused on the input side through RequiredText and
            // EnforceNotEmptyRule; the callback itself checks only for null.
            this.EnforceNotEmptyRule = true;
            // Both client handlers are named AddSubFolderActionHandler.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("AddSubFolderActionHandler");
            this.MvcActionHandler = new MvcActionHandler("AddSubFolderActionHandler", true);
            this.OkActionName = "ADD FOLDER";
            this.CancelActionName = null;
        }

        //get/set methods
        public string FolderBehaviorTypeName
        {
            get
            {
                return this.folderBehaviorTypeName;
            }
            set
            {
                folderBehaviorTypeName = value;
            }
        }

      
        private void AddSubFolderActionCallBack(AbstractUserContext userContext,
            string parentFolderID, string subFolderName)
        {
            // A null parent or name is rejected before any log entry or folder creation.
            if (parentFolderID == null)
                throw new ArgumentNullException("parentFolderID");
            if (subFolderName == null)
                throw new ArgumentNullException("subFolderName");

            log.Debug("adding subfolder with name " + subFolderName + " in folder "
                + parentFolderID + " with folderbehavior " + this.FolderBehaviorTypeName);

            // FolderBehaviorTypeName is read at call time, so changing it through the setter
            // affects later calls.
            FolderService.Instance.CreateSubFolder(userContext, null, subFolderName,
                this.FolderBehaviorTypeName, parentFolderID);

            // Logged only if CreateSubFolder returns without throwing.
            log.Debug("subfolder with name " + subFolderName + " successfully added in folder "
              + parentFolderID + " with folderbehavior " + this.FolderBehaviorTypeName);
        }

       
    }


}
