/*
 * WCF service contract for web page references. Besides the base entity and activation operations,
 * it can move a page up or down and set a page's name by its data ID, and each call takes a user
 * context first.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    using System.ServiceModel;
    using TorveNor.ServiceLayer.Utilities;
    [ServiceContract]
    public interface IWebPageService : IBaseEntityService<WebPageReference>, IBaseEntityActivationService
    {
            [OperationContract]
        void MoveUp(AbstractUserContext user, string webPageID);
            [OperationContract]
        void MoveDown(AbstractUserContext user, string webPageID);
            [OperationContract]
        void SetWebPageName(AbstractUserContext userContext, string pageDataId, string name);
    }
}
