/*
 * Search filter type whose full name the registry maps to the "PrintPageTemplate" sub-element key;
 * it implements IEntitySearchFilter and declares no members.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Resource.Report;
using TorveNor.ServiceLayer.Services.Report;
using TorveNor.ServiceLayer.Services.Resource.Report.SubElement;
using TorveNor.Design.Report.InlineFields;
using TorveNor.ServiceLayer.Services.Content;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class PrintPageTemplateSubElementTypeFilter : IEntitySearchFilter
    {
    }
}
