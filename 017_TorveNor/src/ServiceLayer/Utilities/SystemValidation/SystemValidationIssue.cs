/*
 * Represents one system validation finding as a platform entity that points at another entity by
 * type and id. Its actions are borrowed from that target entity, so acting on an issue acts on the
 * entity that has the problem.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    [DataContract]
    public class SystemValidationIssue : IPlatformEntity
    {
        /// <summary>
        /// Holds the id of the target entity, not of the issue itself; GetEntityActions fetches the
        /// target with it.
        /// </summary>
        private string id;
        private Type entityType;

        private string name;

        private string details;

        private string validationItemType;


        [DataMember]
        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public Type EntityType
        {
            get
            {
                return entityType;
            }

            set
            {
                entityType = value;
            }
        }

        [DataMember]
        public string EntityTypeName
        {
            // Derived from EntityType, which is not a data member, so an instance rebuilt by the
            // data contract serializer has no EntityType and GetEntityActions returns no actions
            // for it.
            get
            {
                return entityType?.FullName;
            }

            set
            {
                // this is here to allow the datacontract serializer to work
                // this setter should technically do nothing
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [DataMember]
        public string Details
        {
            get
            {
                return details;
            }

            set
            {
                details = value;
            }
        }

        [DataMember]
        public string ValidationItemType
        {
            get
            {
                return validationItemType;
            }

            set
            {
                validationItemType = value;
            }
        }

        public string GetEntityShortName()
        {
            return "Validation Issue: " + ValidationItemType;
        }

        public string GetEntityDescription()
        {
            return details;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (EntityType != null)
            {
                DynamicORM orm = new DynamicORM();
                // An empty array comes back both when no entity with this type and id exists and
                // when the fetched object is not an IPlatformEntity.
                IPlatformEntity entity = orm.Fetch(EntityType, id) as IPlatformEntity;
                if (entity == null)
                {
                    return new BaseActionType[0];
                }

                BaseActionType[] actions = entity.GetEntityActions(userContext,types);

                // Target actions missing an invoke id or invoke type get the target's id and full
                // type name, so they run against the target and not against this issue. Actions
                // that already set them are left unchanged.
                BaseActionType[] parentNullActions = actions.Where(a => a.InvokeEntityId == null).ToArray();
                Array.ForEach(parentNullActions, aa => aa.InvokeEntityId = id);

                BaseActionType[] extendsNullActions = actions.Where(a => a.InvokeEntityType == null).ToArray();
                Array.ForEach(extendsNullActions, aa => aa.InvokeEntityType = EntityTypeName);

                return actions;
            }

            return new BaseActionType[0];
        }
    }
}
