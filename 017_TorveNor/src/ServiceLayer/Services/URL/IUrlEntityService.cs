using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.URL
{
    /// <summary>
    /// Stored URL entities.
    /// </summary>
    [ServiceContract]
    public interface IUrlEntityService : IBaseEntityService<UrlEntity>, IBaseEntityActivationService, IAuthenticatedService
    {
    }
}
