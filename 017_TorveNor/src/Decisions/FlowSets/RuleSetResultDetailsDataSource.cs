/*
 * Report data source that lists every stored rule-set result detail and maps each report row back
 * to its entity through the DetailId column.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions;
using System.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;

namespace Decisions.FlowSets
{
    [AutoRegisterReportElement("RuleSetResultDetails", new string[] { "Infrastructure" })]
    public class RuleSetResultDetailsDataSource : ObjectCustomDataSource<RuleSetResultDetails>, IReportFilterActionProvider
    {
        static ORM<RuleSetResultDetails> orm = new ORM<RuleSetResultDetails>();

        // Fetches all details without filtering, so report size grows with stored history.
        public override object[] GetObjectsForReport()
        {
            var response = orm.Fetch(false, false);
            return response;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        // Reads the same column that GetKeyFields names. A missing or non-string value yields a
        // null id.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[]{ new EntityReportAction(typeof(RuleSetResultDetails), data["DetailId"] as string) };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "DetailId" };
        }
    }
}
