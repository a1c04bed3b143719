/*
 * Abstract serializable base whose subclasses supply a repository service proxy and the user
 * context for calling it; the KnownType entries let serialization carry either subclass.
 */
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository.Client.Service {
  [DataContract]
  [KnownType(typeof(AppClientProxyAccessInfo))]
  [KnownType(typeof(RepositoryClientProxyAccessInfo))]
  public abstract class AbstractRepositoryProxyAccessInfo
  {
    public abstract IDesignerRepositoryService GetProxy();
    public abstract AbstractUserContext GetUserContext();
  }
}
