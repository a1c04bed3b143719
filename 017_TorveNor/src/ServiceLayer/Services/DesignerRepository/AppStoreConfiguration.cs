namespace TorveNor.ServiceLayer.Services.DesignerRepository
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Utilities;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// An app store the portal takes modules from: its address and the named session used to
    /// sign in to it. Kept in the application stores folder.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    public class AppStoreConfiguration : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        [ORMField]
        [WritableValue]
        private string url;

        [ORMField]
        [WritableValue]
        private string namedSessionKey;

        [DataMember]
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        [PropertyClassification(0, "URL", "App Store")]
        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// The key of the named session that signs in to the store.
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Named Session Key", "App Store")]
        public string NamedSessionKey
        {
            get { return namedSessionKey; }
            set { namedSessionKey = value; }
        }

        /// <summary>
        /// Administrators may edit or remove the settings.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (AccountUtility.HasAdminRights(userContext))
            {
                actions.Add(new EditEntityAction(typeof(AppStoreConfiguration), "Edit", "Edits the app store settings"));
                actions.Add(new DeleteEntityAction(typeof(AppStoreConfiguration), "Delete", "Deletes the app store settings"));
            }
            return actions.ToArray();
        }
    }
}
