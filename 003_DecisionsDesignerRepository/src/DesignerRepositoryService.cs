/*
 * Registers a designer repository service whose base is rooted at the repository root folder, and
 * exposes it through a static accessor. On first access, Instance registers a new instance with
 * the shared services holder, then returns whatever the holder resolves for the interface.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions;

namespace Decisions.DesignerRepository
{
    [AutoRegisterService("DesignerRepositoryService", typeof(IDesignerRepositoryService))]
    [RegisterUser]
    public class DesignerRepositoryService : BaseDesignerRepositoryService
    {
        Log log = new Log("DesignerRepositoryService");
        public DesignerRepositoryService() : base(ServiceRepositoryConstants.ROOT_FOLDER_ID)
        { }

        public static IDesignerRepositoryService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IDesignerRepositoryService)))
                    ServicesHolder.RegisterService(typeof(IDesignerRepositoryService), new DesignerRepositoryService());

                // The returned value comes from the holder, so a service registered there
                // beforehand is returned instead of a new one.
                return ServicesHolder.GetService<IDesignerRepositoryService>();
            }
        }
    }
}
