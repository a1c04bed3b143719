/*
 * Runs the configured query as a command, with parameters built from the step input and the
 * configured timeout, and takes nothing back from it. Once RunCommand returns, the step finishes
 * on the "Done" outcome with no data.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Xml;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	[Writable]
	public class NoReturnQueryStep : BaseQueryStep, ISyncStep
	{
		private const string OUTCOME_PATH = "Done";

		public NoReturnQueryStep()
		{
		}

		public NoReturnQueryStep(string queryDefinitionId)
			: base(queryDefinitionId)
		{

		}

		public ResultData Run(StepStartData data)
		{
			// The parameters are rebuilt from this run's data on every call, so each run binds its
			// own values.
			var command = new SqlCommandWithParams(this.Query.Query, this.GetCommandParams(data).ToArray());
			command.CommandTimeout = this.QueryTimeout;

			this.RunCommand(data, command);

			var result = new ResultData(OUTCOME_PATH);

			return result;
		}

		/// <summary>
		/// Adds Done, which carries no data, to the inherited outcomes. Done is the only outcome
		/// that Run itself returns.
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new List<OutcomeScenarioData>(base.OutcomeScenarios)
				{
					new OutcomeScenarioData(OUTCOME_PATH),
				}.ToArray();
			}
		}
	}
}
