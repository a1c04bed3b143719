using System.ServiceModel;

using TorveNor.ServiceLayer;

namespace TorveNor.Design.WebHooks
{
    /// <summary>
    /// WCF contract of the web hook triggers folder service.
    /// </summary>
    [ServiceContract]
    public interface IWebHookService : IExtensibleFolderService<WebHookTrigger>
    {
    }
}
