using System.ServiceModel;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// The module rights contract of a service for entities of type T.
    /// </summary>
    [ServiceContract]
    public interface ISecuredBaseEntityService<T, MR> : ISecuredEntityService<MR>
    {
    }
}
