/*
 * Gives a type-safe service over one external entity type T. Each method asks
 * AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)) for the per-type fetcher and
 * forwards the call with typeof(T). It then casts the result back to T or T[]. The userContext
 * argument is accepted by every method but never passed on, so the fetcher sees no caller
 * information. Store and Delete go through the fetcher's wrappers, which run the entity's save and
 * delete hooks.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// This is a subclass of the service class to make a version of the service specific to a certain entity type.
    /// It locates a fetcher for the type in question and allows for type safety.
    /// </summary>
    [RegisterUser()]
    public abstract class BaseExternalEntityService<T> : IExternalEntityService<T> where T : IExternalPlatformEntity
    {
        public bool CanFetchAll(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanFetchAll(typeof(T));
        }

        public T[] FetchAll(AbstractUserContext userContext, bool includeDeleted = false)
        {
            // The as T[] conversion yields null instead of throwing when the returned array's
            // element type is not T or a subtype. For example, an array built from a
            // List<IExternalPlatformEntity> converts to null even if every element is a T.
            // FetchByIds behaves the same way.
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).FetchAll(typeof(T), includeDeleted) as T[];
        }

        public bool CanFetchById(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanFetchById(typeof(T));
        }

        public T FetchById(AbstractUserContext userContext, string id, bool includeDeleted = false)
        {
            // A hard cast: a returned object of another type throws InvalidCastException, while a
            // null result passes through as null when T is a reference type.
            return (T)AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).FetchById(typeof(T), id, includeDeleted);
        }

        public bool CanFetchByIds(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanFetchByIds(typeof(T));
        }

        public T[] FetchByIds(AbstractUserContext userContext, string[] id, bool includeDeleted = false)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).FetchByIds(typeof(T), id, includeDeleted) as T[];
        }

        public bool CanCallExists(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanCallExists(typeof(T));
        }

        public bool Exists(AbstractUserContext userContext, string id)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).Exists(typeof(T), id);
        }

        public bool CanValidate(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanValidate(typeof(T));
        }

        public ValidationIssue[] Validate(AbstractUserContext userContext, T value)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).Validate(typeof(T), value);
        }

        public bool CanStore(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanStore(typeof(T));
        }

        /// <summary>
        /// The entity's BeforeSave runs before the fetcher's DoStore and AfterSave after it, all
        /// inside the fetcher's Store.
        /// </summary>
        public void Store(AbstractUserContext userContext, T value)
        {
            AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).Store(typeof(T), value);
        }

        public bool CanDelete(AbstractUserContext userContext)
        {
            return AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).CanDelete(typeof(T));
        }

        public void Delete(AbstractUserContext userContext, T value)
        {
            AllDefinedExternalEntityFetcher.GetFetcherForType(typeof(T)).Delete(typeof(T), value);
        }
    }
}
