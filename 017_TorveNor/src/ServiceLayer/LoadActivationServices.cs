/*
 * At initialization, creates one instance of each concrete public type implementing
 * IBaseEntityActivationService and registers it with FolderService.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    public class LoadActivationServices : IInitializable
    {
        public void Initialize()
        {
            var types = TypeUtilities.FindAllPublicTypes(typeof(IBaseEntityActivationService), true, false);
            foreach (var t in types)
            {
                // A type that fails, for example one without a public parameterless constructor,
                // is logged at debug level and skipped, so the remaining types still load.
                try
                {
                    // Abstract and open generic types can't be instantiated, so they are skipped
                    // before Activator runs.
                    if (t.IsAbstract || t.ContainsGenericParameters)
                        continue;
                    // A REST client of a service calls the service of a server; it is not one of this
                    // server's activation services.
                    if (typeof(TorveNor.Utilities.RESTServices.BaseAuthenticatedRestServiceClient).IsAssignableFrom(t))
                        continue;
                    IBaseEntityActivationService service = Activator.CreateInstance(t) as IBaseEntityActivationService;
                    if (service != null)
                        FolderService.AddActivationService(service);
                }
                catch (Exception e)
                {
                    var log = new Log("Service Layer");
                    log.Debug("could not load service " + t.Name + " for actions. " + e.ToString());
                }
            }
        }
    }
}
