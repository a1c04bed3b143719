using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Contact information (email addresses, addresses, phones, messenger addresses and other
    /// contacts) of a person, by the person's id.
    /// </summary>
    [ServiceContract]
    public interface IPersonService : IBaseDemographicService
    {
    }
}
