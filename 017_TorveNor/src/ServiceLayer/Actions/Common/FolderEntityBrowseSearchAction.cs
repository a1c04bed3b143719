/*
 * Describes one step in which a user browses or searches for an entity from a folder.
 * FolderEntityData carries six strings: the invoking entity's type and extension type, and the
 * picked entity's type, extension type, ID and name. FolderEntityBrowseSearchAction pairs that
 * data with the callback that receives a pick. Its constructor wires a web-form handler and a
 * Silverlight handler by type name. Process hands the user context, entity ID and data straight to
 * the stored callback.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// A serializable holder of six strings. Each property reads and writes its backing field with
    /// no validation, so any of them may be null.
    /// </summary>
    [DataContract]
    public class FolderEntityData
    {
        string invokedEntityType;
        string invokedEntityExtensionType;
        string pickEntityType;
        string pickEntityExtensionType;
        string pickEntityID;
        string pickEntityName;
        public FolderEntityData()
        {

        }

        [DataMember]
        public string InvokedEntityType
        {
            get { return this.invokedEntityType; }
            set { this.invokedEntityType = value; }
        }

        [DataMember]
        public string InvokedEntityExtensionType
        {
            get { return this.invokedEntityExtensionType; }
            set { this.invokedEntityExtensionType = value; }
        }

        [DataMember]
        public string PickEntityType
        {
            get { return this.pickEntityType; }
            set { this.pickEntityType = value; }
        }

        [DataMember]
        public string PickEntityExtensionType
        {
            get { return this.pickEntityExtensionType; }
            set { this.pickEntityExtensionType = value; }
        }

        [DataMember]
        public string PickEntityID
        {
            get { return this.pickEntityID; }
            set { this.pickEntityID = value; }
        }

        [DataMember]
        public string PickEntityName
        {
            get { return this.pickEntityName; }
            set { this.pickEntityName = value; }
        }
    }

    [DataContract]
    public class FolderEntityBrowseSearchAction : BaseActionType
    {
        /// <summary>
        /// The callback that Process invokes. The field is readonly, so the callback given at
        /// construction is the only one this action can call.
        /// </summary>
        private readonly InvokeServiceParamMethod<FolderEntityData> invokeFolderEntityParamMethod;
        private FolderEntityData entityData;
        public FolderEntityBrowseSearchAction(string name, string description, string category, InvokeServiceParamMethod<FolderEntityData> entityParamMethod, FolderEntityData entitybrowseData)
            : base(name, description, category)
        {
            this.invokeFolderEntityParamMethod = entityParamMethod;
            // entityData is null exactly when the argument is null. Otherwise the caller's
            // instance is kept by reference, so later changes to that object show through
            // EntityData.
            if (entitybrowseData != null)
            {
                this.entityData = entitybrowseData;
            }
            else
            {
                this.entityData = null;
            }
            // webHandler is declared further down, but field initializers run before the
            // constructor body, so it is already set when it is assigned here.
            this.WebFormActionHandler = this.webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("FolderEntityBrowseSearchHandler");

        }

        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.FolderEntityBrowseSearchHandler");
        /// <summary>
        /// This overload passes a null category to the main constructor.
        /// </summary>
        public FolderEntityBrowseSearchAction(string name, string description, InvokeServiceParamMethod<FolderEntityData> entityParamMethod, FolderEntityData entitybrowseData)
            : this(name, description, null, entityParamMethod, entitybrowseData)
        {
        }

        [DataMember]
        public FolderEntityData EntityData
        {
            get { return this.entityData; }
            set { this.entityData = value; }
        }

        /// <summary>
        /// The callback is called without a null check, so a null entityParamMethod given at
        /// construction makes this throw NullReferenceException. The data argument is passed on as
        /// given and is independent of the EntityData the action holds.
        /// </summary>
        public void Process(AbstractUserContext userContext, string entityID, FolderEntityData data)
        {
            this.invokeFolderEntityParamMethod(userContext, entityID, data);
        }
    }
}
