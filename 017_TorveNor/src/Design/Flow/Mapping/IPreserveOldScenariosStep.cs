/*
 * A data producer that exposes its outcome scenarios as a sequence.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
    internal interface IPreserveOldScenariosStep : IDataProducer
    {
        IEnumerable<OutcomeScenarioData> GetScenarios();
    }
}
