using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A session kept under a name: a caller presenting "NS-" plus its id or name acts as the
    /// account named by ForAccountId (see NamedSessionHandler).
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    public class NamedSession : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string namedSessionId;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string forAccountId;

        [DataMember]
        [PropertyHidden]
        public string NamedSessionId
        {
            get { return namedSessionId; }
            set { namedSessionId = value; }
        }

        /// <summary>
        /// The account the session acts as.
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "For Account Id", "Named Session")]
        public string ForAccountId
        {
            get { return forAccountId; }
            set { forAccountId = value; }
        }

        /// <summary>
        /// Holders of edit or delete permission on the session's folder may edit or remove it.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
            if ((permission & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                actions.Add(new EditEntityAction(typeof(NamedSession), "Edit", "Edits the named session"));
            }
            if ((permission & FolderPermission.CanDelete) == FolderPermission.CanDelete)
            {
                actions.Add(new DeleteEntityAction(typeof(NamedSession), "Delete", "Deletes the named session"));
            }
            return actions.ToArray();
        }
    }
}
