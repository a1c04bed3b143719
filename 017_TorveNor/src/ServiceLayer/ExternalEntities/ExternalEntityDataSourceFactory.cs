/*
 * Builds one report data source for each external platform entity type that can be listed. It
 * scans all public types implementing IExternalPlatformEntity and looks up the registered fetcher
 * for each. A type is included only when its fetcher is a BaseExternalPlatformEntityFetcher and
 * CanFetchAll returns true; the fetcher also supplies the source's category.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.ExternalEntities
{
    public class ExternalEntityDataSourceFactory : IFilterFactory
    {
        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters)
        {
            var externalPlatformEntityTypes = TypeUtilities.FindAllPublicTypes(typeof(IExternalPlatformEntity)).ToList();
            
            // Computed once over the full type list before the loop, so each naming call below can
            // tell whether a short type name occurs more than once.
            var typeNames = 
                FilterFactoryHelper.GetDuplicateTypeNamesFromTypes(externalPlatformEntityTypes);
            
            List<IReportFilter> filters = new List<IReportFilter>();
            foreach (var type in externalPlatformEntityTypes)
            {
                var fetcher = PlatformEntityFetcher.Instance.GetObject(type) as BaseExternalPlatformEntityFetcher;
                if (fetcher != null)
                {
                    if (fetcher.CanFetchAll(type))
                    {
                        ExternalEntityDataSource f = new ExternalEntityDataSource(type, 
                            fetcher.GetReportDataSourceCategory(type));
                        // Replaces the default "<Type> Data Source" name so that types sharing a
                        // short name get distinct names.
                        f.Name = FilterFactoryHelper.GetUniqueTypeNameFromType(type, f.Name, typeNames);
                        filters.Add(f);
                    }
                }
            }
            return filters.ToArray();
        }

        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters)
        {
            // Returns null, not an empty array, so callers receive null here.
            return null;
        }
    }
}
