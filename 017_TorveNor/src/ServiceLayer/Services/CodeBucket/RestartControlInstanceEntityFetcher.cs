/*
 * Builds a RestartControlInstanceEntity from any id, ignoring type; nothing is looked up or
 * checked.
 */
using System;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    public class RestartControlInstanceEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new RestartControlInstanceEntity() { EntityID = id };
        }
    }
}
