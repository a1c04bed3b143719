/*
 * Supplies an output mapping for a given outcome scenario and data description.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public interface IDefaultOutputMappingStep
	{
		IOutputMapping GetOutputMapping(OutcomeScenarioData scenario, DataDescription data);
	}
}
