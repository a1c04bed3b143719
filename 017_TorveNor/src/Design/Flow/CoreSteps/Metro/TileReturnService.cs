using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    [RegisterUser()]
    [AutoRegisterService("TileReturnService", typeof(ITileReturnService))]
    [System.ServiceModel.ServiceKnownType(typeof(TorveNor.ServiceLayer.Services.Statistics.MetricDefinition))]
    public class TileReturnService : ITileReturnService
    {
        public static ITileReturnService Instance
        {
            get
            {
                // The factory runs only when ServicesHolder has no ITileReturnService yet, so
                // callers share the registered instance instead of a fresh one.
                return ServicesHolder.GetService<ITileReturnService>(
                    () => {
                        return new TileReturnService();
                    });
            }
        }

    }
}
