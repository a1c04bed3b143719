/*
 * Upgrade step that runs in ApplicationBoot on the Control, User and Unmanaged hosts and strips
 * unsupported HTTP methods from element registrations whose configure_http_methods field is true.
 * Each registration is cleaned twice: once on the registration itself, and once on the
 * integration-config provider read from it, which is then serialized back into the registration's
 * data.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;

namespace RalroRel.BootInitializers
{
    public class UpdateAllowedHttpMethodsForElementRegistrations : IBootInitializable, IInitializeUpgrade
    {
        public string Name => "Update Allowed Http Methods for Element Registrations";
        public int Ordinal => 1000;
        public InitializableHost[] Environments => new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };
        public InitializablePhase Phase => InitializablePhase.ApplicationBoot;
        public Version OnlyRunIfUpgradingFrom => new Version("7.3.0.67560");

        public void Initialize()
        {
            // ToList loads every matching row before the loop starts, so the set being iterated is
            // fixed even while SetData rewrites the registrations.
            foreach (var reg in new ORM<ElementRegistration>().Fetch(new WhereCondition[] { new FieldWhereCondition("configure_http_methods", QueryMatchType.Equals, true) }).ToList())
            {
                // Failures are caught and logged for each registration separately, so one bad
                // registration does not stop the rest.
                try
                {
                    ElementRegistrationUtils.RemoveUnsupportedHttpMethods(reg);
                    var provider = reg.GetObject<IIntegrationConfigProvider>();
                    if (provider != null)
                    {
                        ElementRegistrationUtils.RemoveUnsupportedHttpMethods(provider);
                        // Changes to the provider reach the registration only when it is written
                        // back here. A null provider leaves the stored data untouched.
                        reg.SetData(WritableHelper.Write(provider));
                    }
                }
                catch (Exception e)
                {
                    LogConstants.SYSTEM.Info(e, "There was an issue automatically updating Allowed HTTP Methods " +
                        $"for {reg.GetType()} - {reg.Name}");
                }
            }
        }
    }
}
