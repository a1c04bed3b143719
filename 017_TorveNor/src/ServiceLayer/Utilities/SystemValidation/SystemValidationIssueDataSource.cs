/*
 * Feeds system validation issues to reports and maps each report row back to its issue entity.
 * Rows are keyed by Id and EntityTypeName, and only the Id column is used to build the entity
 * action.
 */
using TorveNor.Design.Report;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    [AutoRegisterReportElement("System Validation Issue", new string[] { "Infrastructure" })]
    public class SystemValidationIssueDataSource : ObjectCustomDataSource<SystemValidationIssue>, IReportFilterActionProvider
    {
        public override object[] GetObjectsForReport()
        {
            // Forces a full recheck, so a report shows fresh results rather than the five-minute
            // cached set.
            var result = SystemValidationIssues.GetValidationIssues(true);
            return result;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        public EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            var entityTypeName = data["Id"] as string;
            return new EntityReportAction[]
            {
                new EntityReportAction(typeof(SystemValidationIssue), entityTypeName)
            };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "Id", "EntityTypeName" };
        }
    }
}
