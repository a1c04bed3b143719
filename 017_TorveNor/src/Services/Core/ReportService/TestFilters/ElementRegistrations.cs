/*
 * Exposes ElementRegistration records to reports. It provides a data source with ExposeActions on,
 * a text element that matches on the entity_name column, and two fixed filters that keep only rows
 * flagged as reports or as form elements.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Services.Core.ReportService.TestFilters
{
    [Writable]
    public class ElementRegistrationDataSource : BaseORMReportSource<ElementRegistration>
    {
        public ElementRegistrationDataSource() { ExposeActions = true; }
    }

    public class ElementRegistrationName : WhereTextReportElement<ElementRegistration>
    {

        /// <summary>
        /// This fixed one-item list is hidden from the property editor and makes text matching run
        /// against entity_name alone.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        protected override string[] OnFields  
        {
            get 
            {
                return new string[] { "entity_name" };
            }
        }
    }

    [Writable]
    public class ElementRegistrationIsReport : BaseORMReportFilter<ElementRegistration>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            // The condition names the bare column is_report and compares it with a boolean true,
            // rather than using a table-qualified name from getFullFieldName as the tag filters
            // do.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("is_report",
                                                                                    QueryMatchType.Equals,
                                                                                    true));
        }
    }

    [Writable]
    public class ElementRegistrationIsFormElement : BaseORMReportFilter<ElementRegistration>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("is_form_element",
                                                                                    QueryMatchType.Equals,
                                                                                    true));
        }
    }
}
