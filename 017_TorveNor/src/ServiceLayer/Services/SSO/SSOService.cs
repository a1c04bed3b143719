/*
 * Exposes two single-sign-on queries through the registered service instance: the handler type
 * name last stored in SSOHandlerRegistry, and the EnableSingleSignOn setting.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SSO
{
    [AutoRegisterService("SSOService", typeof(ISSOService))]
    public class SSOService : ISSOService
    {
        public static ISSOService Instance
        {
            get { return ServicesHolder.GetService<ISSOService>(() => new SSOService()); }
        }

        [IgnoreAccessRestrictions]
        public string GetSSOHandlerTypeName()
        {
            // Null until RegisterHandler has been called, because the backing static field has no
            // initializer.
            return SSOHandlerRegistry.HandlerTypeName;
        }

        [IgnoreAccessRestrictions]
        public bool IsSSOEnabled()
        {
            Settings s = Settings.GetSettings();
            return s.EnableSingleSignOn;
        }
    }
}
