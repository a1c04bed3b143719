/*
 * Holds the stored shape of an intersection rule: a rows flow id, a columns flow id, an array of
 * cell entries, an optional output type override and a list flag. Each IntersectionRuleData entry
 * pairs a column path and a row path with one value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Projects;

namespace TorveNor.Design.Flow
{
	[Writable]
	public class IntersectionRule
	{
        [WritableValue]
		private string rowsFlowId = null;

		[WritableValue]
		private string columnsFlowId = null;

		[WritableValue]
		private IntersectionRuleData[] data = null;

		[WritableValue]
		private DecisionsType overrideOutputType = null;

		[WritableValue]
		private bool isList = false;
    }


	[Writable]
	public class IntersectionRuleData
	{
		[WritableValue]
		private string colPath = null;

		[WritableValue]
		private string rowPath = null;

		/// <summary>
		/// Typed as object, so a cell can hold a value of any type.
		/// </summary>
		[WritableValue]
		private object data = null;
	}
}
