using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer
{
    public partial class BaseEntityRestServiceClient<T>:
    BaseAuthenticatedRestServiceClient,
    IBaseEntityService<T>,
    IBaseEntityActivationService
    where T : AbstractEntity
    {
        /// <summary>
        /// Takes the base URL including the instance name and passes it on unchanged.
        /// </summary>
        public BaseEntityRestServiceClient(string baseUrlWithInstanceName):
        base(baseUrlWithInstanceName)
        {

        }
    }
}
