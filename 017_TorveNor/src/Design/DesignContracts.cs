/*
 * Small interfaces for design-time objects: a settable DesignerColor, usage records, the object's
 * ElementRegistration, and an integration's type, service reference type, data format and allowed
 * HTTP methods.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design
{
    public interface IColor
    {
        DesignerColor Color { get; set; }
    }

    public interface IElementLinkProvider
    {
        ElementUsageData[] GetElementUsages();
    }

    public interface IElementRegistrationAware
    {
        ElementRegistration GetElementRegistration();
    }

    public interface IIntegrationConfigProvider
    {
        IntegrationType IntegrationType { get; set; }

        ServiceReferenceType ServiceReferenceType { get; set; }

        ServiceDataFormat ServiceDataFormat { get; set; }

        string[] AllowedHttpMethods { get; set; }
    }
}
