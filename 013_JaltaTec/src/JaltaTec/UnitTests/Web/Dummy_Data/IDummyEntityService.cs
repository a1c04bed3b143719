/*
 * WCF contract for a dummy entity service: base entity and activation operations, plus
 * DeleteByFolderId, which takes a user context and a folder id.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.Dummy_Data
{
    [ServiceContract]
    public interface IDummyEntityService : IBaseEntityService<DummyEntity>, IBaseEntityActivationService
    {
        void DeleteByFolderId(AbstractUserContext user, string folderId);
    }
}
