/*
 * A text filter over ElementRegistration that names entity_name as the only column the inherited
 * where-text logic matches against. The field list is marked PropertyHidden.
 */
namespace TorveNor.Services.Core.ReportService.TestFilters
{
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Report.Service.Filters;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    public class ElementRegistrationName : WhereTextReportElement<ElementRegistration>
    {
        [PropertyHidden]
        protected override string[] OnFields
        {
            get
            {
                return new[] { "entity_name" };
            }
        }
    }
}
