/*
 * Builds a flow step that runs a stored database query definition and hands back its rows. The
 * constructor loads the definition through the Query property, names the output after the entity
 * and picks the return mode from the definition's output option. At run time GetSqlStatement reads
 * the optional limit input and binds each input parameter from the step's start data into a
 * driver-specific command parameter. It then returns the query text with those parameters. The
 * input parameter list is derived from the definition's typed keys, rebuilt on first access
 * through InputParameters and again after loading through ReadComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Data.ORMapper.DatabaseDrivers;


namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	/// <summary>
	/// Step whose inputs are the base inputs, a row limit and one entry per typed key of the query
	/// definition, with a single exit point named by OUTCOME_PATH.
	/// </summary>
	[Writable]
	[CategoryClassification(0, new string[] { "Step Information" })]
	[CategoryClassification(1, new string[] { "Advanced" })]
	[CategoryClassification(2, new string[] { "Enviroment" })]
	[CategoryClassification(3, new string[] { "Output Settings" })]
	[CategoryClassification(4, new string[] { "CSV Settings" })]
	[ValidationRules]
	internal class ReturnQueryStep : BaseReturnOptionStep, ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IReadComplete
	{
		private const string OUTCOME_PATH = "Done";
		// Input name for the optional row limit; GetSqlStatement only uses the supplied value when
		// it is an int.
		private const string TOP_VAR_NAME = "Limit count";

		[WritableValue]
		protected string queryDefinitionId;

		// Cache for the loaded definition, filled on the first read of Query; unlike
		// queryDefinitionId it carries no WritableValue attribute.
		private DatabaseQueryDefinition query;
		[WritableValue]
		private int? limitCount;
		[WritableValue]
		private DataDescription[] inputParameters;
		// Stays false until InputParameters first runs in this instance, so a stored parameter
		// list is rebuilt from the definition on first access.
		private bool fetchAfterRead;

		public ReturnQueryStep()
		{
		}

		public ReturnQueryStep(string queryDefinitionId)
		{
			this.queryDefinitionId = queryDefinitionId;

			// For example, an entity named Orders gives the output variable Orders_Result.
			this.OutputVariableName = Query.EntityName + "_Result";


			switch (Query.OutputOption)
			{
				case OutputQueryOption.CreateType:
					this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
					this.OutputType = DynamicDefinitionType;
					break;
				case OutputQueryOption.ChouceType:
					this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
					this.OutputType = DataStructureService.Instance.GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(), Query.OutputTypeName);
					break;
				case OutputQueryOption.DynamicDataRow:
					this.ReturnDataOption = QueryDataReturnOption.ReturnDynamicData;
					break;
				case OutputQueryOption.CSVFileData:
					this.ReturnDataOption = QueryDataReturnOption.ReturnFileData;
					this.OutputHeaderRow = Query.OutputHeaderRow;
					// Takes the first CSVSeparator whose delimiter text equals the definition's;
					// if none matches, FirstOrDefault yields the enum's default value.
					this.Delimiter = Enum.GetValues(typeof(TorveNor.Design.Flow.CoreSteps.CSV.CSVSeparator)).Cast<TorveNor.Design.Flow.CoreSteps.CSV.CSVSeparator>().FirstOrDefault(s => ReturnStepHelper.GetDelimiter(s) == Query.CSVDelimiter);
					break;
				default:
					this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
					this.OutputType = DynamicDefinitionType;
					break;
			}

			switch (Query.OutputOption)
			{
				case OutputQueryOption.None:
					{
						this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
						this.OutputType = DynamicDefinitionType;
						break;
					}
				default:
					break;
			}
		}

		protected DatabaseQueryDefinition Query
		{
			get
			{
				// With no id set, returns null without touching the database.
				if (string.IsNullOrEmpty(queryDefinitionId))
				{
					return null;
				}

				if (query == null)
				{
					ORM<DatabaseQueryDefinition> repo = new ORM<DatabaseQueryDefinition>();
					// Fetched once per instance; later reads reuse this object.
					query = repo.Fetch(queryDefinitionId, false, false);
				}
				return query;
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				var result = new List<DataDescription>(base.InputData);
				// The limit input sits after the base inputs and before the query parameters.
				result.Add(new DataDescription(new QuameVex(typeof(int)), TOP_VAR_NAME, false, true, false));
				result.AddRange(InputParameters);
				return result.ToArray();
			}
		}

		public override string ExitPointName
		{
			get { return OUTCOME_PATH; }
		}

		public override ReturnSetSQLStatement GetSqlStatement(StepStartData data)
		{
			// Anything but a boxed int, such as a long 5 or the string "5", leaves the limit null,
			// so no cap is applied.
			if (data.Data.ContainsKey(TOP_VAR_NAME) && data.Data[TOP_VAR_NAME] != null && data.Data[TOP_VAR_NAME] is int)
			{
				limitCount = (int)data.Data[TOP_VAR_NAME];
			}
			else
			{
				limitCount = null;                
			}

			var queryDefinition = this.Query;
			if (queryDefinition == null)
			{
				throw new InvalidOperationException(string.Format("Query '{0}' not found.", queryDefinitionId));
			}

			var parameters = new List<CommandParam>();
			// Each parameter finds its definition key by exact, case-sensitive name to get
			// MaximumSize, with 0 when no key matches; a name absent from the start data binds
			// null.
			foreach (var param in InputParameters ?? new DataDescription[0])
			{
				if (param == null || string.IsNullOrWhiteSpace(param.Name))
				{
					continue;
				}

				var parameterDefintion = queryDefinition.Keys.Where(k => k.Name.Equals(param.Name)).FirstOrDefault();
				var value = data.Data.ContainsKey(param.Name) ? data.Data[param.Name] : null;
				parameters.Add(DatabaseDriversHelper.CreateParameter(this.DatabaseDriver, param.Name, param.Type,
                    value, parameterDefintion?.MaximumSize ?? 0));
			}


			// A limit of 100 sets MaxResultSetSize to 100; a null limit leaves the property
			// untouched.
			var result = new SqlQueryWithParams(Query.Query, parameters.ToArray());
			if (limitCount != null)
			{
				result.MaxResultSetSize = limitCount.Value;
			}
			return result;
		}

		protected override AbstractDatabaseDefinition DatabaseObjectDefinition
		{
			get { return Query; }
		}

		protected DataDescription[] InputParameters
		{
			get
			{
				// Rebuilds when the list is empty or on first access; after that the stored array
				// is returned as is, including one set through the setter.
				if (inputParameters.IsEmpty() || !fetchAfterRead)
				{
					fetchAfterRead = true;
					if (string.IsNullOrEmpty(queryDefinitionId))
					{
						return new DataDescription[0];
					}

					var lstResult = new List<DataDescription>();
					if (Query != null)
					{
						// Keys with a blank TypeName are skipped, and each remaining type name
						// must resolve, since the lookup is told to throw on a null type name.
						lstResult.AddRange(
							Query.Keys.Distinct()
								.Where(param => !string.IsNullOrWhiteSpace(param.TypeName))
								.Select(
									param =>
										new DataDescription(
											new QuameVex(
												TypeUtilities.FindTypeByFullName(param.TypeName, throwExceptionOnNullTypeName: true)), param.Name, false,
											false, false)));
					}
					inputParameters = lstResult.ToArray();
				}
				return inputParameters;
			}
			set
			{
				inputParameters = value;
			}
		}

		// Runs after the step is read back and re-derives the parameter list from the current
		// definition, so the saved list follows changes to the definition; with no id the stored
		// list is kept.
		public void ReadComplete()
		{
			if (!string.IsNullOrEmpty(queryDefinitionId))
			{
				var lstResult = new List<DataDescription>();
				if (Query != null)
				{
					lstResult.AddRange(
						Query.Keys.Distinct()
							.Where(param => !string.IsNullOrWhiteSpace(param.TypeName))
							.Select(
								param =>
									new DataDescription(
										new QuameVex(
											TypeUtilities.FindTypeByFullName(param.TypeName, throwExceptionOnNullTypeName: true)), param.Name, false,
										false, false)));
				}
				inputParameters = lstResult.ToArray();
			}
		}

		public override string StepName
		{
			get
			{
				// For example, entity Orders gives the name "Execute Orders".
				return string.Format("Execute {0}", this.Query.EntityName);
			}
		}


	}
}
