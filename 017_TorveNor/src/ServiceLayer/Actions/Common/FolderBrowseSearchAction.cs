/*
 * Passes a selected folder ID to a server callback. The constructor stores the callback and a
 * folder behavior type name, which is serialized for the client, and attaches Silverlight and web
 * form handlers.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Report.Service.Comunication;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class FolderBrowseSearchAction : BaseActionType
    {

        #region FIELDS

        /// <summary>
        /// Not serialized, and may be null.
        /// </summary>
        private readonly InvokeServiceParamMethod<string> invokeServiceMethod;

        #endregion

        #region PROPERTIES

        [DataMember]
        public string FolderBehaviorTypeName { get; set; }

        #endregion

        #region CONSTRUCTORS

        public FolderBrowseSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> folderSelected, string folderBehaviorTypeName)
            : base(name, description, category)
        {
            this.invokeServiceMethod = folderSelected;
            FolderBehaviorTypeName = folderBehaviorTypeName;

            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("FolderBrowseSearchActionHandler");
            WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.FolderBrowseSearchActionHandler");
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// The selected folder ID becomes the callback's extra parameter. When no callback was
        /// supplied the call does nothing rather than failing.
        /// </summary>
        public void Process(AbstractUserContext userContext, string entityId, string selectedFolderId)
        {
            if (invokeServiceMethod != null)
            {
                invokeServiceMethod(userContext, entityId, selectedFolderId);
            }
        }

        #endregion
    }
}
