/*
 * Module rights records kept in folders and keyed by userRightsID. The name and description
 * overrides only pass through to the base but carry attributes that hide them from property
 * editing and descriptions. No entity actions are offered; subclasses supply edit actions for a
 * given entity instead.
 */
using System;
using System.Runtime.Serialization;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer
{
    [ORMEntity]
    [DataContract]
    [Exportable]
    [Writable]
    public abstract class AbstractModuleRights : AbstractFolderEntity
    {
        [ORMPrimaryKeyField, WritableValue]
        private string userRightsID;

        [DataMember, PropertyHidden]
        public string UserRightsID
        {
            get { return this.userRightsID; }
            set { this.userRightsID = value; }
        }


        // do not allow editing of name or description
        [ExcludeInDescription]
        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [ExcludeInDescription]
        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }


        /// <summary>
        /// An empty array replaces the base's open-details and containing-folder actions.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }

        public abstract BaseActionType[] GetEditActions(AbstractUserContext userContext, IORMEntity entity);


        /// <summary>
        /// The result rests only on account.IsAdministrator(); moduleRightType does not affect it.
        /// </summary>
        public static bool VerifyCanAdministrate(Type moduleRightType, Account account)
        {
            return account.IsAdministrator();
        }


        /// <summary>
        /// Only delegates, so the folder entity's post-save jobs, module attachment and client
        /// event all still run.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
        }
    }
}
