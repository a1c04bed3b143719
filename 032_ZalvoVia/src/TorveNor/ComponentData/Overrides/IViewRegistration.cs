/*
 * Declares one method returning a dictionary that maps each Type key to a string.
 */
using TorveNor.Design.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TorveNor.ComponentData.Overrides
{
    public interface IViewRegistration
    {
        Dictionary<Type, String> GetViewsAreaRegistration();
    }
}
