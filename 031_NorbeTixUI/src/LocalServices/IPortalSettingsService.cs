/*
 * Read access to portal settings, logo bytes and basic setup information.
 */
using TorveNor.ServiceLayer.Services.Portal;
using System.ServiceModel;
using System.Windows.Threading;

namespace NorbeTix.UI.LocalServices
{
    public interface IPortalSettingsService
    {
        PortalSettings PortalSettings { get; }
        byte[] GetLogo();
        BasicPortalSetupInfo GetBasicPortalSetupInfo();
    }
}
