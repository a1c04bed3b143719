/*
 * Defines an abstract flow step that returns query results for one stored database table
 * definition of type T. The step holds only the definition's id and loads the definition lazily
 * through the ORM on first use, then caches it. The loaded definition is handed to the base step
 * as its database object definition. The step always leaves through a single exit point named
 * "Done".
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [ValidationRules]
    [Writable]
    [CategoryClassification((int) BaseResultStep.CategoryName.StepInfo, "Step Information")]
    [CategoryClassification((int) BaseResultStep.CategoryName.Advanced, "Advanced")]
	[CategoryClassification((int) BaseResultStep.CategoryName.Enviroment, "Enviroment")]
	[CategoryClassification((int) BaseResultStep.CategoryName.Output, "Output Settings")]
	[CategoryClassification( (int) BaseResultStep.CategoryName.CsvOutput, "CSV Settings" )]
	public abstract class BaseResultStep<T> : BaseReturnOptionStep
        where T: BaseDatabaseTableDefinition
    {
        private const string OUTCOME_PATH = "Done";

        /// <summary>
        /// Only the id carries this attribute; the cached definition below is rebuilt from it on
        /// first access.
        /// </summary>
        [WritableValue]
        protected string tableDefinitionId;
        private T tableDefinition;

        protected BaseResultStep()
        { }

        protected BaseResultStep(string tableDefinitionId)
        {
            this.tableDefinitionId = tableDefinitionId;
            // The id must resolve to a stored definition here, because TableName is read from it;
            // table "Orders" gives "Orders_Result".
            this.OutputVariableName = this.TableDefinition.TableName + "_Result";
            this.ReturnDataOption = QueryDataReturnOption.ReturnListData;
            this.OutputType = this.DynamicDefinitionType;
        }

        protected T TableDefinition
        {
            get
            {
                if (string.IsNullOrEmpty(this.tableDefinitionId))
                {
                    // A null or empty id returns null without a fetch and without a warning.
                    return default(T);
                }
                // A failed fetch leaves the field null, so every later access fetches again and
                // logs the warning again.
                if (this.tableDefinition == null)
                {
                    ORM<T> orm = new ORM<T>();
                    this.tableDefinition = (T)orm.Fetch(typeof(T), this.tableDefinitionId, false, false);
                }

                if (this.tableDefinition == null)
                {
                    new Log("Flow Engine").Warn("Could not load definition " + this.tableDefinitionId);
                }
                return this.tableDefinition;
            }
        }

        public override string ExitPointName
        {
            get
            {
                return OUTCOME_PATH;
            }
        }

        /// <summary>
        /// The base step reads the definition through the lazy getter above.
        /// </summary>
        protected override AbstractDatabaseDefinition DatabaseObjectDefinition => this.TableDefinition;
    }
}
