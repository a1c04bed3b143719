/*
 * Initialization hook whose only work is making sure the configuration extension cache exists.
 */
using TorveNor.Design.EntityActions;

namespace TorveNor.ServiceLayer.Services.ValidationProvider
{
    public sealed class ValidationProviderService : IInitializable
    {
        public void Initialize()
        {
            ConfigurationExtensionCache.EnsureCache();
        }
    }
}
