/*
 * Describes a tile element factory by its title, control class name, type filter and supported
 * element types, and builds configuration data pairs for a given folder and element registration.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
namespace TorveNor.Design.Form
{
    public interface ITileElementFactory
    {
        string Title { get;  }
        string ControlClassName { get; }
        List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element);
        BaseElementRegistrationFilter TypeFilter { get; }
        ElementType[] SupportedFor { get; }
    }
}
