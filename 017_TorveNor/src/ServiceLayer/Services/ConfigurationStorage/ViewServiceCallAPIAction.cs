/*
 * Portal navigation action for the service call API tester. It carries the component registration
 * id, the element type and the instance name as serialized data for the client.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using Actions.Handlers;
using Actions.Common;
using ServiceLayer.Services;
using System.Runtime.Serialization;
using ServiceLayer.Utilities;

/// <summary>
///     Action that is used to navigate to the service call API tester
/// </summary>
[DataContract]
public class ViewServiceCallAPIAction : OpenPortalUrlAction
{
    public ViewServiceCallAPIAction(string name, string description, string category, string componentRegistrationId, ElementType elementType)
        : base(name, description, category, null)
    {
        ComponentRegistrationId = componentRegistrationId;

        SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ViewServiceCallAPIActionHandler");
        // serverSide false marks the MVC handler to run on the client.
        MvcActionHandler = new MvcActionHandler("ViewServiceCallAPIActionHandler", serverSide: false);
        // The instance name is read from the instance settings when the action is built, not when
        // it runs.
        InstanceName = Settings.InstanceSettings.AppDomainName;
        ElementType = elementType;
    }

    [DataMember]
    public string ComponentRegistrationId { get; set; }
    [DataMember]
    public string InstanceName { get; set; }
    [DataMember]
    public ElementType ElementType { get; set; }
}
