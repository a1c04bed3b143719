/*
 * Returns lookup items keyed by string for a given Type and definition id.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    public interface IDBIntegrationLookupLitsProvider
    {
        Dictionary<string, object> GetLookupItems(Type type, string definitionId);
    }
}
