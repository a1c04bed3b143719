/*
 * Extends the base unit-test report source with each test's target entity name, project name,
 * result and state. Apply adds three joins and a deletion filter to the statement. ReportFields
 * exposes those joined columns under the same table and field aliases that Apply selects, so the
 * two members must change together.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [AutoRegisterReportElement("Unit Test Result", new string[] { "Unit Test" })]
    [Writable]
    public class UnitTestResultReport : BaseORMReportSource<UnitTest>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            base.Apply(statement);

            CompositeSelectStatement.TableDefinition registrationTable = new CompositeSelectStatement.TableDefinition("element_registration", "er");
            registrationTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "TargetName", false));
            // Inner join, so a unit test whose registration id matches no element_registration row
            // drops out of the report.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, registrationTable, new AndWhereSet(new FieldToFieldWhereCondition("unit_test.for_element_registration_id", "er.component_registration_id", QueryMatchType.Equals))));

            CompositeSelectStatement.TableDefinition resultTable = new CompositeSelectStatement.TableDefinition("unit_test_result", "utr");
            resultTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("result", "Result", false));
            resultTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("state", "TestState", false));
            // Left join, so a test with no result row still appears with null Result and
            // TestState, and a test with several result rows appears once per row.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, resultTable, new AndWhereSet(new FieldToFieldWhereCondition("unit_test.id", "utr.unit_test_id", QueryMatchType.Equals))));

            CompositeSelectStatement.TableDefinition projectTable = new CompositeSelectStatement.TableDefinition("module_resource", "mr");
            projectTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("module_name", "ProjectName", false));
            // This condition uses the er alias, so this join has to be added after the
            // registration join; a test with no module_resource row keeps a null ProjectName.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, projectTable, new AndWhereSet(new FieldToFieldWhereCondition("mr.entity_id", "er.component_registration_id", QueryMatchType.Equals))));

            // Keeps rows whose registration is not flagged deleted, and counts a null deleted flag
            // as not deleted.
            statement.WhereConditions.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("er.deleted", QueryMatchType.Equals, false), new FieldWhereCondition("er.deleted", QueryMatchType.IsNull, true)));
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> list = new List<ReportFieldData>();
                list.AddRange(base.ReportFields);
                // The aliases must match Apply: for example, er with TargetName.
                list.Add(new ReportFieldData("er", "TargetName", "TargetName", typeof(string)));
                list.Add(new ReportFieldData("mr", "ProjectName", "ProjectName", typeof(string)));
                list.Add(new ReportFieldData("utr", "Result", "Result", typeof(string)));
                list.Add(new ReportFieldData("utr", "TestState", "TestState", typeof(string)));
                return list.ToArray();
            }
        }
    }
}
