/*
 * Registers a DummyEntity service under IDummyEntityService. It provides a single create action, a
 * static accessor that hands ServicesHolder a factory that builds a new DummyEntityService, and a
 * bulk delete by folder.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.Dummy_Data
{
    [AutoRegisterService("DummyEntityService", typeof(IDummyEntityService))]
    public class DummyEntityService : BaseEntityService<DummyEntity>, IDummyEntityService
    {
        public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            return new BaseActionType[]
            {
                new EditObjectAction(typeof(DummyEntity), "Add DummyEntity", "Adds a DummyEntity", "Add", "Adds a DummyEntity", () => new DummyEntity(), delegate(AbstractUserContext context, object o) { })
            };
        }
        public static IDummyEntityService Instance
        {
            get { return ServicesHolder.GetService(()=> new DummyEntityService()); }
        }
        /// <summary>
        /// Looks up the folder's entities under the context from UserContextHolder.GetCurrent(),
        /// then deletes them one at a time through orm. A null or empty result deletes nothing.
        /// </summary>
        public void DeleteByFolderId(AbstractUserContext user, string folderId)
        {
            DummyEntity[] entities = GetByFolderID(UserContextHolder.GetCurrent(), folderId);
            if (entities != null && entities.Any())
                foreach (DummyEntity de in entities)
                    orm.Delete(de);
        }
    }
}
