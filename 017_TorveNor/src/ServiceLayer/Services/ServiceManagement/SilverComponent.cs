/*
 * Describes a component by category, class name, name and ComponentType; it is marked Serializable
 * rather than a data contract.
 */
using System;

using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    public class SilverComponent
    {
        public string Category { get; set; }
        public string ClassName { get; set; }
        public string Name { get; set; }
        public ComponentType Type { get; set; }
    }

}
