/*
 * Creates the flow step for a stored query definition, choosing the step kind from the
 * definition's flags.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	public class StepQueryBuilder
	{
		public static BaseDatabaseStep CreateQueryStep(string queryId)
		{
			if (String.IsNullOrEmpty(queryId))
			{
				// A null or empty id is rejected before any database access.
				throw new ArgumentNullException("queryId");
			}
			ORM<DatabaseQueryDefinition> repo = new ORM<DatabaseQueryDefinition>();
			DatabaseQueryDefinition query = repo.Fetch(queryId, false, false);
			if (query == null)
			{
				// An unknown id raises a LoggedException rather than returning null.
				throw new LoggedException(String.Format("Query Definition id = {0} does not exist", queryId));
			}
			// ReturnsData is checked first, so a definition with both flags set gets a
			// ReturnQueryStep; NoReturnQueryStep is used only when neither flag is set.
			if (query.ReturnsData)
			{
				return new ReturnQueryStep(queryId);
			}
			if (query.OutputCount)
			{
				return new CountQueryStep(queryId);
			}
			return new NoReturnQueryStep(queryId);
		}
	}
}
