/*
 * Flow step that executes a saved DatabaseQuery by id as an update query, finishing with the
 * single outcome "Done", and exports that query together with the flow.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Run Defined Query", new string[] { "Integration", "Database" })]
    [ValidationRules]
    [Writable]
    public class RunDefinedQuery : BaseFlowAwareStep, ISyncStep, IDataProducer, IExportable
    {
        // Only the backing field is marked writable, so the query id is persisted through the
        // field rather than through the property.
        [WritableValue]
        private string definedQuery;
        // Holds a DatabaseQuery id chosen through the entity picker; the empty-string rule
        // requires a value to be set.
        [EmptyStringRule]
        [EntityPickerEditor(new Type[]{ typeof(DatabaseQuery) }, "Pick Query" )]
        public string DefinedQuery         {
            get
            {
                return this.definedQuery;
            }
            set
            {
                this.definedQuery = value;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
            }
        }

        // Fetches the query by id at every run, throws a BusinessRuleException if it was deleted,
        // then executes its script through RunUpdateQuery. No data from the query is returned
        // beyond the "Done" outcome.
        public ResultData Run(StepStartData data)
        {
            ORM<DatabaseQuery> orm = new ORM<DatabaseQuery>();
            DatabaseQuery query = orm.Fetch(this.DefinedQuery, false, false);
            if (query == null)
            {
                throw new BusinessRuleException("could not find defined query");
            }
            orm.RunUpdateQuery(query.Script);
            return new ResultData("Done");
        }

        // Returns the referenced query so an export of the flow carries it along. When the id no
        // longer resolves, an empty array is returned and nothing extra is exported.
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            ORM<DatabaseQuery> orm = new ORM<DatabaseQuery>();
            var item = orm.Fetch(this.DefinedQuery, false, false);
            if (item != null)
            {
                var arr = new IORMEntity[1];
                arr[0] = item;
                return arr;
            }
            return new IORMEntity[0];
        }
    }
}
