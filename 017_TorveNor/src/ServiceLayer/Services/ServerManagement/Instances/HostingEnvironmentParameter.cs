/*
 * Name and value pair kept in HostingConfiguration.Parameters; ToString shows Name: Value, or
 * Empty Property when the name is null or empty, whatever the value.
 */
using System;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
namespace TorveNor.ServiceLayer.Services.ServerManagement.Instances
{
    public class HostingEnvironmentParameter
    {
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(PropertyName))
                return PropertyName + ": " + PropertyValue;
            return "Empty Property";
        }
    }
}
