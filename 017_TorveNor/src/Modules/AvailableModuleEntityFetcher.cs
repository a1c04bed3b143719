/*
 * Turns an id into a new AvailableModule whose ModuleName is that id; the type argument is ignored
 * and nothing is looked up.
 */
using System;
using System.Resources;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Modules
{
    public class AvailableModuleEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new AvailableModule { ModuleName = id };
        }
    }
}
