/*
 * Supplies MyExternalCar entities to the platform from fixed in-code values rather than from a
 * store. Every capability check except CanSearch answers true. Search, fetch-all, fetch-by-id and
 * id lookup return hard-coded results. The by-ids, exists, store, delete and validate calls defer
 * to the base fetcher.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public class MyExternalCarEntityFetcher : DefaultExternalEntityFetcher, IInitializable
    {
        public MyExternalCarEntityFetcher() : base(typeof(MyExternalCar), true)
        {
        }

        public void Initialize()
        {

        }

        /// <summary>
        /// Ignores the search text and every filter, always returning one entry with id 1, and sets
        /// terminateSearch to false.
        /// </summary>
        public override PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe,
            bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType,
            out bool terminateSearch)
        {
            terminateSearch = false;
            return new PlatformEntityData[] {new PlatformEntityData("1", "carl", typeof(MyExternalCar).FullName, "Car")};
        }

        public override bool CanFetchAll(Type t)
        {
            return true;
        }

        public override IExternalPlatformEntity[] FetchAll(Type t, bool includeDeleted = false)
        {
            
            // Four cars that are equal in every field, each with CarId a, so a caller keying by id
            // sees the same id four times.
            return new IExternalPlatformEntity[]
            {
                new MyExternalCar() {CarId = "a", CarName = "Carls Car"},
                new MyExternalCar() {CarId = "a", CarName = "Carls Car"},
                new MyExternalCar() { CarId = "a", CarName = "Carls Car" },
                new MyExternalCar() {CarId = "a", CarName = "Carls Car"}
            };
        }

        public override bool CanFetchById(Type t)
        {
            return true;
        }

        /// <summary>
        /// The id is ignored, and the result is a new car whose CarId and CarName are left null.
        /// </summary>
        public override IExternalPlatformEntity FetchById(Type t, string id, bool includeDeleted = false)
        {
            return new MyExternalCar();
        }

        public override bool CanFetchByIds(Type t)
        {
            return true;
        }

        /// <summary>
        /// Passes through to the base fetcher unchanged, as Exists, DoStore, DoDelete and Validate
        /// also do.
        /// </summary>
        public override IExternalPlatformEntity[] FetchByIds(Type t, string[] id, bool includeDeleted = false)
        {
            return base.FetchByIds(t, id, includeDeleted);
        }

        public override bool CanCallExists(Type t)
        {
            return true;
        }

        public override bool Exists(Type t, string id)
        {
            return base.Exists(t, id);
        }

        public override bool CanStore(Type t)
        {
            return true;
        }

        public override void DoStore(Type t, IExternalPlatformEntity value)
        {
            base.DoStore(t, value);
        }

        public override bool CanDelete(Type t)
        {
            return true;
        }

        public override void DoDelete(Type t, IExternalPlatformEntity value)
        {
            base.DoDelete(t, value);
        }

        public override bool CanValidate(Type t)
        {
            return true;
        }

        public override ValidationIssue[] Validate(Type t, IExternalPlatformEntity value)
        {
            return base.Validate(t, value);
        }

        /// <summary>
        /// Unlike the other capability checks, this one returns the base answer instead of true.
        /// </summary>
        public override bool CanSearch(Type t)
        {
            return base.CanSearch(t);
        }

        public override bool CanGetIdForEntity(Type t)
        {
            return true;
        }

        public override string GetIdForEntity(Type t, object entity)
        {
            // Every entity gets id a, the same value FetchAll gives each car's CarId, although
            // search reports id 1.
            return "a";
        }
    }
}
