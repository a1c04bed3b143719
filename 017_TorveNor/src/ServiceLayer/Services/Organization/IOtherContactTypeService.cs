using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// The kinds of other contact (for example a web site) that contact information can hold.
    /// </summary>
    [ServiceContract]
    public interface IOtherContactTypeService : IBaseEntityService<OtherContactType>, IBaseEntityActivationService, IAuthenticatedService
    {
    }
}
