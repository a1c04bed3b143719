/*
 * Returns the single stored ChartSettings module. Instance registers a new ChartSettingsService
 * with ServicesHolder on first access if none is registered, then returns whatever the holder has.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Chart
{
    [RegisterUser]
    [AutoRegisterService("ChartSettingsService", typeof(IChartSettingsService))]
    public class ChartSettingsService : IChartSettingsService
    {
        public static IChartSettingsService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IChartSettingsService)))
                    ServicesHolder.RegisterService(typeof(IChartSettingsService), new ChartSettingsService());

                return ServicesHolder.GetService<IChartSettingsService>();
            }
        }

        private Log logger = new Log("ChartSettingsService");

        public ChartSettings GetChartSettings(AbstractUserContext context)
        {
            // Settings are read the same way for any caller, because the context argument is not
            // passed on.
            return ModuleSettingsAccessor<ChartSettings>.GetSettings();
        }
    }
}
