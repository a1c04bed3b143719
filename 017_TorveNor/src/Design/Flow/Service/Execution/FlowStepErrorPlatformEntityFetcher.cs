/*
 * Turns an entity id into a FlowStepErrorPlatformEntity, and on Initialize registers itself with
 * PlatformEntityFetcher for that type.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

using System;

namespace TorveNor.Design.Flow.Service.Execution
{
   public class FlowStepErrorPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Ids take the form flow|step. For example, "f1|s9" gives flow "f1" and step "s9",
            // "f1" gives step null, and "a|b|c" returns null.
            var parts = id.Split('|');
            if (parts.Length == 2)
            {
                return new FlowStepErrorPlatformEntity(parts[0], parts[1]);
            }
            else if (parts.Length == 1)
            {
                return new FlowStepErrorPlatformEntity(parts[0], null);
            }
           
            return null;
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowStepErrorPlatformEntity), this);
        }
    }
}
