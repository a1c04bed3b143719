using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// A page of a folder designed in the page designer; the design is the element registration named by ConfigurationStorageID.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    [CategoryClassification(0, "Page Data")]
    [CategoryClassification(1, "Advanced")]
    [CategoryInDialog("Advanced", Collapsed = true)]
    public class PageData : AbstractPageData
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private String pageDataID;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private String configurationStorageID;

        public PageData()
        {
        }

        [PropertyHidden]
        [DataMember]
        public String PageDataID
        {
            get { return pageDataID; }
            set { pageDataID = value; }
        }

        /// <summary>
        /// Id of the element registration that holds the page design.
        /// </summary>
        [PropertyClassification(0, "Page", "Page Data")]
        [DataMember]
        public String ConfigurationStorageID
        {
            get { return configurationStorageID; }
            set
            {
                configurationStorageID = value;
                OnPropertyChanged(nameof(ConfigurationStorageID));
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // A page with no folder offers no actions.
            if (EntityFolderID == null)
            {
                return new BaseActionType[0];
            }

            // While the deployment lock is on, nothing is editable, whatever the permission.
            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return new BaseActionType[0];
            }

            List<BaseActionType> actions = new List<BaseActionType>();

            FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);

            if (FolderPermission.CanEdit == (FolderPermission.CanEdit & folderPermission))
            {
                actions.Add(new EditEntityAction(typeof(PageData), "Edit Page Data", null));
            }

            return actions.ToArray();
        }
    }
}
