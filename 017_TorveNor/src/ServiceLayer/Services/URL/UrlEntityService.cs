/*
 * Registers the URL entity service, which takes all entity handling from BaseEntityService and
 * adds only a shared instance that ServicesHolder builds on first request.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Document;

namespace TorveNor.ServiceLayer.Services.URL
{
    [AutoRegisterService("UrlEntityService", typeof(IUrlEntityService))]
    public class UrlEntityService : BaseEntityService<UrlEntity>, IUrlEntityService
    {
        static public IUrlEntityService Instance => ServicesHolder.GetService<IUrlEntityService>(() => new UrlEntityService());
    }
}
