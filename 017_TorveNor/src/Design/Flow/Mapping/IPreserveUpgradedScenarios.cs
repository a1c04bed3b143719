using System.Collections.Generic;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Flow Steps or Rule Steps that require preserving outputs should implement this interface.
/// </summary>
internal interface IPreserveUpgradedScenarios : IDataProducer
{
    /// <summary>
    /// Scenarios returned here are kept through an upgrade so mappings to them still work.
    /// </summary>
    IEnumerable<OutcomeScenarioData> GetPreserveUpgradedScenarios();
}
