/*
 * Maps string aliases to entity ids by storing EntityAlias records through the ORM inherited from
 * BaseEntityService, keyed by ID_PREFFIX plus the alias. Lookup, add and remove all go by that
 * key. GetEntityAliases instead queries by the stored entity_id field to list every alias of one
 * entity. Initialize creates the alias folder named in the RestrictEntityFolder attribute if it is
 * missing, and Instance gives a shared service through ServicesHolder.
 */
namespace TorveNor.ServiceLayer.Services.Aliases
{
    using TorveNor.Data.ORMapper;
    using System;
    using System.Linq;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities;



    [AutoRegisterService("Alias Service", typeof(IEntityAliasService))]
    [RestrictEntityFolder("SYSTEM ALIAS FOLDER")]
    public class EntityAliasService : BaseEntityService<EntityAlias>, IEntityAliasService
    {
        /// <summary>
        /// Prepended to each alias to form the record key, so alias "home" is stored and fetched as
        /// "EntityAlias.home".
        /// </summary>
        public const string ID_PREFFIX = "EntityAlias.";

        public string GetEntityId(AbstractUserContext userContext, string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentException("alias cannot be null nor empty", "alias");
            }

            EntityAlias entityAlias = orm.Fetch(ID_PREFFIX + alias, false, false);
            // An unknown alias gives null rather than an exception.
            if (entityAlias == null) return null;

            return entityAlias.EntityId;
        }
        public void AddEntityAlias(AbstractUserContext userContext, string entityId, string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentException("alias cannot be null nor empty", "alias");
            }

            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentException("entityId cannot be null nor empty", "entityId");
            }


            // Checking first means a duplicate alias raises EntityAlreadyExistsException carrying
            // the full key instead of replacing the existing mapping.
            if (orm.Exists(ID_PREFFIX + alias, false, false))
            {
                throw new EntityAlreadyExistsException(string.Format("EntityAlias with alias '{0}' already exist", alias))
                {
                    EntityID = ID_PREFFIX + alias
                };
            }

            Save(userContext, new EntityAlias(entityId, alias));
        }

        public void RemoveEntityAlias(AbstractUserContext userContext, string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentException("alias cannot be null nor empty", "alias");
            }

            // Removing an alias that has no record does nothing.
            if (orm.Exists(ID_PREFFIX + alias, false, false))
            {
                orm.Delete(ID_PREFFIX + alias);
            }
        }

        public void Initialize()
        {
            // The folder is stored only when absent, so calling Initialize again adds no second
            // folder.
            if (!orm.Exists(typeof(Folder), "SYSTEM ALIAS FOLDER", false, false))
            {
                ((DynamicORM)orm).Store((IORMEntity)new Folder("SYSTEM ALIAS FOLDER", "Alias", "FLOW MANAGEMENT FOLDER")
                {
                    FolderBehaviorType = typeof(AliasFolderBehavior).FullName,
                });
            }
        }

        public static IEntityAliasService Instance
        {
            get
            {
                // On first access a new service is registered, so the factory passed below is used
                // only if the registry still lacks one.
                if (!ServicesHolder.ContainsService(typeof(IEntityAliasService)))
                {
                    ServicesHolder.RegisterService(typeof(IEntityAliasService), new EntityAliasService());
                }

                return ServicesHolder.GetService<IEntityAliasService>(() =>
                {
                    return new EntityAliasService();
                });
            }
        }

        public string[] GetEntityAliases(AbstractUserContext userContext, string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                // Unlike the other methods, a null or empty id returns an empty array instead of
                // throwing.
                return new string[0];
            }

            var dbEntityAliases = orm.Fetch(new WhereCondition[] { 
                new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            }, false, false);

            return dbEntityAliases.Select(a => a.Alias).ToArray();
        }
    }
}
