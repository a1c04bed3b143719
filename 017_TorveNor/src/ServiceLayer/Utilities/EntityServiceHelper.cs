/*
 * Extension that adds null/empty-id and not-found handling around an entity service's own GetByID
 * lookup, with errorIfNotFound choosing between returning null and throwing.
 */
using System;
using System.Collections.Concurrent;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public static class EntityServiceHelper
    {
        public static T GetByID<T>(this IBaseEntityService<T> service, AbstractUserContext userContext, string id, bool errorIfNotFound = false) where T : AbstractEntity
        {
            // A null or empty id never reaches the service: it throws ArgumentException naming the
            // id parameter when errorIfNotFound is set, and otherwise returns null.
            if (String.IsNullOrEmpty(id))
            {
                if (errorIfNotFound)
                {
                    throw new ArgumentException(String.Format("{0}'s {1} cannot be null nor empty.", typeof(T).FullName, "id"), "id");
                }
                else
                {
                    return null;
                }
            }

            T result = service.GetByID(userContext, id);

            // A missing entity with errorIfNotFound set throws EntityNotFoundException carrying
            // the type's full name and the id; without the flag the null result is passed through.
            if (result == null && errorIfNotFound)
            {
                throw new EntityNotFoundException(String.Format("Entity {0} with id = '{1}' was not found.", typeof(T).FullName, id))
                    { EntityTypeName = typeof(T).FullName, EntityID = id };
            }

            return result;
        }
    }
}
