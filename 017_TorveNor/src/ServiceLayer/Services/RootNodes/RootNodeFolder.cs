/*
 * Describes a root node of the folder tree that shows an existing folder, chosen by its key. The
 * key is stored through the key converter, is saved with the node and is hidden from the property
 * editor. Only users with admin rights are offered actions on the node.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    /// <summary>
    /// A top-level node of the folder tree that shows an existing folder, named by FolderID.
    /// </summary>
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public class RootNodeFolder : AbstractRootNode
    {
        /// <summary>
        /// Key of the folder this node shows, converted like the other key fields.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        string folderID;

        [DataMember]
        [PropertyHidden]
        public string FolderID
        {
            get
            {
                return folderID;
            }

            set
            {
                folderID = value;
            }
        }

        /// <summary>
        /// Administrators may edit or remove the node.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Users without admin rights get an empty array, not null, so callers can loop over
            // the result.
            if (AccountUtility.HasAdminRights(userContext))
            {
                // Both actions use the runtime type, so a subclass gets edit and delete for its
                // own type.
                actions.Add(new EditEntityAction(this.GetType(), "Edit", "Edits the root node"));
                actions.Add(new DeleteEntityAction(this.GetType(), "Delete", "Deletes the root node"));
            }
            return actions.ToArray();
        }
    }
}
