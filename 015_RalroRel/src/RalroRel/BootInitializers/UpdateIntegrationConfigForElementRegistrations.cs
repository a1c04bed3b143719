/*
 * Upgrade step that runs in ApplicationBoot on the Control, User and Unmanaged hosts. It fills in
 * default integration settings for element registrations where allow_restapicalls equals true and
 * none of integration_type, service_reference_type or service_data_format equals true. Defaults
 * are set on each registration itself. They are also set on the registration's stored
 * integration-config provider when that provider is system-wide enabled, and the provider is then
 * serialized back into the registration.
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
    public class UpdateIntegrationConfigForElementRegistrations : IBootInitializable, IInitializeUpgrade
    {
        public string Name => "Update Integration Configuration for Element Registrations";
        public int Ordinal => 900;
        public InitializableHost[] Environments => new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };
        public InitializablePhase Phase => InitializablePhase.ApplicationBoot;
        public Version OnlyRunIfUpgradingFrom => new Version("7.1.0.67243");

        public void Initialize()
        {
            // The result is materialized with ToList before the loop, so each fetched registration
            // is visited once even as its data is rewritten.
            foreach (var reg in new ORM<ElementRegistration>().
                Fetch(new WhereCondition[] { new FieldWhereCondition("allow_restapicalls", QueryMatchType.Equals, true),
                    new FieldWhereCondition("integration_type", QueryMatchType.DoesNotEqual, true),
                    new FieldWhereCondition("service_reference_type", QueryMatchType.DoesNotEqual, true),
                    new FieldWhereCondition("service_data_format", QueryMatchType.DoesNotEqual, true) }
                )
                .ToList())
            {
                try
                {
                    ElementRegistrationUtils.SetDefaultIntegrationConfig(reg);
                    var provider = reg.GetObject<IIntegrationConfigProvider>();
                    // The provider is read after the registration's own defaults are set. Only a
                    // provider whose IntegrationType is SystemWideEnabled gets its own defaults
                    // and is written back; a provider of any other type keeps its stored data
                    // unchanged.
                    if (provider != null && provider.IntegrationType == IntegrationType.SystemWideEnabled)
                    {
                        ElementRegistrationUtils.SetDefaultIntegrationConfig(provider);
                        reg.SetData(WritableHelper.Write(provider));
                    }
                }
                catch (Exception e)
                {
                    // A failure on one registration is logged with its type and name at Info
                    // level, and the loop moves on to the next.
                    LogConstants.SYSTEM.Info(e, "There was an issue automatically setting Integration Configuration " +
                        $"for {reg.GetType()} - {reg.Name}");
                }
            }
        }
    }
}
