/*
 * Platform entity fetcher for ModuleCheckinInfo. When initialized, it registers itself for that
 * type. On a fetch, it loads the RepositoryCheckin with the given id through the ORM and copies
 * the checkin's tag flag, state, modifier, date, notes, revision id, id and resources into a new
 * ModuleCheckinInfo.
 */
using System;
using TorveNor.ServiceLayer;
using Decisions.DesignerRepository;
using TorveNor.Data.ORMapper;

namespace Decisions.DesignerRepository.Decisions.DesignerRepository
{
    public class ModuleCheckinInfoFetcher : IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// The type argument is not used. The id is always loaded as a RepositoryCheckin, and a new
        /// ModuleCheckinInfo is built on each call.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            ORM<RepositoryCheckin> checkinORM = new ORM<RepositoryCheckin>();
            RepositoryCheckin checkin = checkinORM.Fetch(id, false, false);
            ModuleCheckinInfo moduleCheckinInfo = new ModuleCheckinInfo()
            {
                IsTag = checkin.IsTag,
                State = checkin.RepositoryState,
                ModifiedBy = checkin.ModifiedBy,
                ModifiedDate = checkin.ModifiedDate,
                Note = checkin.Notes,
                RevisionId = checkin.RevisionId,
                CheckinId = checkin.Id,
                Resources = checkin.GetResources()
            };
            return moduleCheckinInfo;
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ModuleCheckinInfo), this);
        }
    }

}
