/*
 * A secured entity service over MR that also reads and saves configuration of type MS for a user
 * context; neither type parameter is constrained.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    [ServiceContract]
    public interface IConfigurableService<MR, MS> : ISecuredEntityService<MR>
    {
        [OperationContract]
        MS GetConfiguration(AbstractUserContext context);

        [OperationContract]
        void SaveConfiguration(AbstractUserContext context, MS configurationData);
    }
}
