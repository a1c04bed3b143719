/*
 * Stores one ID-generation rule as a folder entity: a prefix key and the last number issued for
 * it. Before saving, the entity name is derived from the prefix. Only portal administrators or
 * account administrators receive an edit action on it.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Services.EntityID
{
    /// <summary>
    /// The table name is "id_data", and "entity_id_data" is kept as OldName.
    /// </summary>
    [ORMEntity("id_data", OldName = "entity_id_data")]
    [DataContract]
    [RestrictEntityFolderAttribute("ENTITY ID GENERATION FOLDER")]
    public class EntityIDData : AbstractFolderEntity, IManualArchiveEntity, ILogicalDeleteEntity
    {
        #region OrmFields
        /// <summary>
        /// This is the unique identifier for an ID Generation Rule </br>
        /// examples: month_test, format_test
        /// </summary>
        [ORMPrimaryKeyField]
        string prefixId;

        /// <summary>
        /// This is the current ID for an ID Generation rule
        /// </summary>
        [ORMField]
        int currentID = 0;
        #endregion //OrmFields

        #region Getters and setters
        [DataMember]
        [PropertyHidden]
        public string PrefixId
        {
            get
            {
                return this.prefixId;
            }
            set
            {
                this.prefixId = value;
            }
        }

        /// <summary>
        /// CurrentID starts at 0 for a new rule.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Current ID" }, "ID", 0)]
        public int CurrentID
        {
            get
            {
                return this.currentID;
            }
            set
            {
                this.currentID = value;
            }
        }

        #endregion //Getters and setters
        #region GetActions

        /// <summary>
        /// Returns the edit action if the account has portal-administrator module rights or is an
        /// administrator. Everyone else gets an empty array, never null.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account currentAccount = userContext.GetAccount();
            if (currentAccount.GetUserRights<PortalAdministratorModuleRight>() != null || currentAccount.IsAdministrator())
            {
                return new BaseActionType[] { new EditEntityAction(typeof(EntityIDData), "Edit", "Edits Entity ID") };
            }
            return new BaseActionType[0];

        }

        #endregion //GetActions

        #region BeforeSave

        /// <summary>
        /// The name is set before the base save logic runs, so that logic already sees it. For
        /// example, prefix "ABC" gives "ID Generation Key: ABC".
        /// </summary>
        public override void BeforeSave()
        {
            this.EntityName = "ID Generation Key: " + PrefixId;
            base.BeforeSave();
        }

        #endregion //BeforeSave

        #region Entity Name/Description

        /// <summary>
        /// These overrides only pass through to the base members; they exist so that PropertyHidden
        /// can be placed on them.
        /// </summary>
        [PropertyHidden]
        public override string EntityName
        {
            get => base.EntityName;
            set => base.EntityName = value;
        }
        [PropertyHidden]
        public override string EntityDescription
        {
            get => base.EntityDescription;
            set => base.EntityDescription = value;
        }

        #endregion //Entity Name/Description
    }
}
