/*
 * Generic base for entity services that turn their calls into operations on one ORM<T> instance:
 * fetch by id, ids or all, store, delete, exists and a name/description search. The class
 * attributes are named for call logging, user registration, record/replay and event holding. Most
 * methods are virtual so subclasses can replace the ORM-backed defaults. Folder lookups go through
 * FolderService and, when one is present, the folder's behavior object.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP;
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.Security.Principal;
using System.ServiceModel;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer
{
    [LogCallStart]
    [LogCallEnd]
    [LogBeforeMethod()]
    [LogAfterMethod()]
    [RegisterUser]
    [Services.Replay.RecordReplay]
    [Services.ClientEvents.HoldEvents]
    public abstract class BaseEntityService<T> : AuthenticatedService, IBaseEntityService<T>, IBaseEntityActivationService where T : AbstractEntity
    {
        /// <summary>
        /// Each service instance owns its own ORM, created when the field is initialized. GetORM
        /// returns this same object.
        /// </summary>
        protected ORM<T> orm = new();

        protected ORM<T> GetORM()
        {
            return orm;
        }

        public T[] GetByFolderID(AbstractUserContext userContext, string folderID)
        {
            // Only types derived from AbstractFolderEntity can be listed by folder. Any other T
            // throws a LoggedException.
            if (typeof(AbstractFolderEntity).IsAssignableFrom(typeof(T)))
            {
                Folder folder = FolderService.Instance.GetByID(userContext, folderID);
                // An unknown folder id gives an empty array rather than an error.
                if(folder == null)
                    return new T[0];
                
                IFolderBehavior folderBehavior = folder.GetFolderBehavior();
                // When the folder has a behavior, that behavior decides which T objects belong to
                // it. Otherwise the folder's own entities of type T are returned.
                if(folderBehavior != null)
                    return folderBehavior.GetFolderObjects<T>(folder);
                
                return folder.GetEntitiesOfType<T>();
            }
            throw new LoggedException("type " + typeof(T).Name + " is not a folder entity");
        }

        public virtual T[] GetByIDs(AbstractUserContext userContext, string[] ids)
        {
            return orm.Fetch(ids);
        }

        public virtual T GetByID(AbstractUserContext userContext, string id)
        {
            return orm.Fetch(id);
        }

        public virtual T[] GetAll(AbstractUserContext userContext)
        {
            return orm.Fetch();
        }

        public virtual void Save(AbstractUserContext userContext, T entity)
        {
            orm.Store(entity);
        }

        public virtual T[] SaveList(AbstractUserContext userContext, T[] entities)
        {
            orm.Store(entities);
            // Returns the same array that was passed in, after it has been stored.
            return entities;
        }

        public virtual void Delete(AbstractUserContext userContext, string id)
        {
            orm.Delete(id);
        }

        public virtual T[] Search(AbstractUserContext userContext, String searchFor, QueryMatchType matchType)
        {
            // Matches rows whose entity_name or entity_description fits searchFor, using the same
            // match type for both.
            return orm.Fetch(new OrWhereSet(new FieldWhereCondition("entity_name", matchType, searchFor), new FieldWhereCondition("entity_description", matchType, searchFor)));
        }

        public virtual BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            // By default no create actions are offered.
            return new BaseActionType[0];
        }

        public virtual bool Exists(AbstractUserContext userContext, string id)
        {
            return orm.Exists(id);
        }

    }

}
