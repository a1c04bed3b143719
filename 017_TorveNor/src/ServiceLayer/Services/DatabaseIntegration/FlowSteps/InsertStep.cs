/*
 * Inserts each object from the "Inserted Objects" input as one row of the configured table. When
 * the database driver supports identity columns and the table defines one, Run builds statements
 * that return the new identity, executes them one by one through RunQuery, and returns the new ids
 * under the identity column's name on the "Inserted" outcome. Otherwise it defers to the base
 * step's Run, whose GetUpdatedStatements hook this class overrides to produce plain inserts.
 * OutcomeScenarios declares the same id list, so later steps can map it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	[Writable]
	public class InsertStep : BaseUpdatedStep
	{
		private const string OUTCOME_PATH = "Inserted";

		public InsertStep()
		{
		}
		
		public InsertStep(string tableDefinitionId) : base(tableDefinitionId)
		{
			
		}

		public override DataDescription[] InputData
		{
			get 
			{
				// Adds the list of objects to insert, typed by the table's dynamic row type, to
				// the inputs the base step already expects. Both statement builders read it back
				// under this exact name.
				return new List<DataDescription>(base.InputData)
				{
					new DataDescription(DynamicTableType, "Inserted Objects", true, false, false)
				}.ToArray();
			}
		}

		protected override string GetOutcomePath()
		{
			return OUTCOME_PATH;
		}

		protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
		{
			var originalObjects = data.Data["Inserted Objects"];

			IList targetObjects = CheckList(originalObjects);

			List<NoReturnSqlStatement> statements = new List<NoReturnSqlStatement>();

			// Each object becomes one statement, so an empty list yields no statements.
			foreach (var item in targetObjects)
			{
				var statement = new InsertStatement(this.TableDefinition.TableName, this.TableDefinition.SchemaName);
				// Carried onto every statement so the generated SQL writes the table name the way
				// the definition specifies.
				statement.IsTableNameQuoted = this.TableDefinition.IsTableNameQuoted;
				
				FillListFieldValues(item, statement.Values, this.TableDefinition, false);
				statements.Add(statement);
			}

			return statements.ToArray();
		}

		/// <summary>
		/// Same construction as GetUpdatedStatements, but each statement also returns the generated
		/// identity. Only the identity path in Run uses it.
		/// </summary>
		protected InsertAndGetIdentityStatement[] GetInsertStatements(StepStartData data)
		{
			var originalObjects = data.Data["Inserted Objects"];

			IList targetObjects = CheckList(originalObjects);

			var statements = new List<InsertAndGetIdentityStatement>();

			foreach (var item in targetObjects)
			{
				var statement = new InsertAndGetIdentityStatement(this.TableDefinition.TableName, this.TableDefinition.SchemaName);
				statement.IsTableNameQuoted = this.TableDefinition.IsTableNameQuoted;

				FillListFieldValues(item, statement.Values, this.TableDefinition, false);
				
				statements.Add(statement);
			}

			return statements.ToArray();
		}

		public override ResultData Run(StepStartData data)
		{
			// The identity path needs both driver support and a configured identity column. If
			// either is missing, the base step handles the inserts and no ids are returned.
			if(this.DatabaseDriver.DoesSupportIdentityColumn == false || string.IsNullOrEmpty(this.TableDefinition.IdentityColumn))
				return base.Run(data);

			try
			{
				InsertAndGetIdentityStatement[] statements = GetInsertStatements(data);
			
				// Ids come back in input order. For example, three objects give three statements
				// and three decimals, and the i-th id belongs to the i-th object.
				decimal[] identities = this.RunQuery(data, statements);

				var result = new ResultData(OUTCOME_PATH)
				{
					[this.TableDefinition.IdentityColumn] = identities
				};

				return result;
			}
			catch (Exception e)
			{
				var error = new Dictionary<string, object>
				{
					{ ERROR_MESSAGE_VAR_NAME, e.Message }
				};
				error.Add(ERROR_MESSAGE_FULL_VAR_NAME, e.ToString());

				return new ResultData(ERROR_PATH, error);
			}
		}

		public override string StepName
		{
			get
			{
				return string.Format("Insert to {0}", (TableDefinition != null ? TableDefinition.EntityName : string.Empty));
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>(base.OutcomeScenarios);

				// Without a table definition, only the inherited outcomes are offered.
				if (this.TableDefinition == null)
					return outcomes.ToArray();

				if (string.IsNullOrEmpty(this.TableDefinition.IdentityColumn))
				{
					outcomes.Add(new OutcomeScenarioData(OUTCOME_PATH));
					return outcomes.ToArray();
				}

				// With an identity column, the Inserted outcome declares a decimal list named
				// after that column, which is the same key Run fills.
				var dataDescriptions = new List<DataDescription>()
				{
					new DataDescription(typeof(decimal), this.TableDefinition.IdentityColumn) {IsList = true}
				};

				if (dataDescriptions.Count > 0)
				{
					outcomes.Add(new OutcomeScenarioData(OUTCOME_PATH, dataDescriptions.ToArray()));
					return outcomes.ToArray();
				}

				return new OutcomeScenarioData[0];
			}
		}

		private decimal[] RunQuery(StepStartData data, InsertAndGetIdentityStatement[] statements)
		{
			// The agent id picks the route. If it is empty, the inserts run on the transaction's
			// database server; otherwise they go through the query definition service with that
			// agent.
			string agentId = this.GetAgentId(data);

			var results = new List<decimal>();
			var entityid = CurrentDatabaseData.EntityId ?? null;

			if (string.IsNullOrEmpty(agentId))
			{
				var transactionData = GetTransactionData(data);

				// The direct route cannot run without transaction data, so it fails before any
				// insert.
				if(transactionData == null)
					throw new LoggedException("Transaction Data is not defined");

				var db = transactionData.GetDatabaseServer();

				foreach (var statement in statements)
				{
					try
					{
						// Statements run separately and in order. A failure rethrows with the SQL
						// text and stops the loop, so later objects are never inserted.
						long newId = DatabaseDriversHelper.RunInsertAndGetIdentityStatement(db, this.DatabaseDriver, statement);
						results.Add(newId);
					}
					catch (Exception e)
					{
						// Logging in the call stack up
						throw new LoggedException("could not execute sql statement: " + statement.GetSql(this.DatabaseDriver), e);
					}
				}
			}
			else
			{
				// One command that reads the table's last inserted id is built once and passed
				// alongside every insert on the agent route.
				var cmd = new SqlStatementCommand(this.DatabaseDriver.ScriptStorage.GetLastInsertedID(this.TableDefinition.TableName, this.TableDefinition.SchemaName));
				string additionalPresses = GetConnectionString(data);

				foreach (var statement in statements)
				{
					try
					{
						long newId = QueryDefinitionService.DirectInstance.RunInsertAndGetLastId(UserContextHolder.GetCurrent(), this.CurrentDatabaseData.DBType, additionalPresses, statement, cmd, agentId, entityid);
						results.Add(newId);
					}
					catch (Exception e)
					{
						// Logging in the call stack up
						throw new LoggedException("could not execute sql statement: " + statement.GetSql(this.DatabaseDriver), e);
					}
				}
			}
			// The long ids were widened to decimal when added, which matches the decimal list that
			// Run returns.
			return results.ToArray();
		}
	}
}
