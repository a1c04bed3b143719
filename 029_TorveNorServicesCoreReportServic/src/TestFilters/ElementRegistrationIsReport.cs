/*
 * Restricts ElementRegistration reports to rows flagged as reports by adding an is_report equals
 * true condition to the statement's where list. It keeps no state and adds no joins.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace TorveNor.Services.Core.ReportService.TestFilters
{
    [Writable]
    public class ElementRegistrationIsReport : TorveNor.Design.Report.Service.ORMFilters.BaseORMReportFilter<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("is_report", QueryMatchType.Equals, true));
        }

    }
}
