/*
 * Creates repository service clients for a URL and checks reachability by pinging without a user
 * context. Any exception from the ping counts as unreachable and is logged at info level.
 */
using System;


namespace Decisions.DesignerRepository.Client.Service {
  public class RepositoryProxyHelper {
    static readonly TorveNor.Log log = new TorveNor.Log("RepositoryProxyHelper");

    public static IDesignerRepositoryService GetProxy(String url) {
      return new DesignerRepositoryServiceClient(url);
    }

    public static Boolean IsServerAccessible(IDesignerRepositoryService proxy, String url) {
      try {
        proxy.PingWithoutUserContext();
      } catch{
        log.Info(String.Format("Attempt to connect to repository failed at {0}.", url));
        return false;
      }
      return true;
    }

  }
}
