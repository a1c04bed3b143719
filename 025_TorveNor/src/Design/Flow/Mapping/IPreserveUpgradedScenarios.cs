using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
	/// <summary>
	/// Allows a data scenario to get an opportunity to preserve mappings when
	/// an upgrade occurs.
	/// </summary>
	internal interface IPreserveUpgradedScenarios : IDataProducer
	{
		/// <summary>
		/// Returns the outcome scenarios to keep so their mappings survive the upgrade.
		/// </summary>
		IEnumerable<OutcomeScenarioData> GetPreserveUpgradedScenarios();
	}
}
