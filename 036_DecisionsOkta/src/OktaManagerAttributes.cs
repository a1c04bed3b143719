/*
 * Reads manager-attribute names from OktaSettings in the same way as the role-attribute getters. A
 * blank profile name becomes null. The assertion name is used only when DifferentManagerAttributes
 * is set and that name is non-blank; otherwise the profile name applies.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;

namespace Decisions.Okta
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Account Relationships", "Okta")]
    public static class OktaManagerAttributes
    {
        public static string GetProfileManagerAttributeFromOktaSettings()
        {
            var managerAttributeName = ModuleSettingsAccessor<OktaSettings>.GetSettings().ManagerAttributeName;
            if (string.IsNullOrWhiteSpace(managerAttributeName))
                return null;
            return managerAttributeName;
        }

        public static string GetAssertionManagerAttributeFromOktaSettings()
        {
            var settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
            return settings.DifferentManagerAttributes && !string.IsNullOrWhiteSpace(settings.ManagerAttributeNameInAssertion) ? settings.ManagerAttributeNameInAssertion : GetProfileManagerAttributeFromOktaSettings();
        }
    }
}
