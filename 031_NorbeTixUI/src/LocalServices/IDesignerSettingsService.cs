/*
 * Read-only access to the designer settings.
 */
using TorveNor.Design;

namespace NorbeTix.UI.LocalServices
{
    public interface IDesignerSettingsService
    {
        DesignerSettings DesignerSettings { get; }
    }
}
