/*
 * Exposes one external platform entity type to reporting as a data source and filter. Both fetch
 * methods look up the fetcher registered for ReportType in PlatformEntityFetcher.Instance, and
 * return an empty array when that fetcher is not a BaseExternalPlatformEntityFetcher. The filtered
 * fetch hands filters and paging to the fetcher when it says it can handle them, and otherwise
 * returns every object unfiltered. GetEntities turns one result row back into a reference to an
 * entity.
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.ExternalEntities
{
    [Writable]
    public class ExternalEntityDataSource 
        : DynamicObjectCustomDataSource, IReportFilterActionProvider, IReportFilter, ISpecifiedCategoryReportFilter
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so Category then returns null.
        /// </summary>
        private readonly string[] _category;
        
        public ExternalEntityDataSource()
        {
        }
        
        /// <summary>
        /// Name is built from the short type name, so a type Invoice gives "Invoice Data Source";
        /// the factory may later replace it to tell apart types that share a short name.
        /// </summary>
        public ExternalEntityDataSource(Type t, string[] category) : base(t, true)
        {
            _category = category;
            this.Name = t.Name + " Data Source";
        }

        public override object[] GetObjectsForReportWithFilters(IReportFilter[] filters, int page, int? count)
        {
            Type dataType = this.ReportType;
            BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(dataType) as BaseExternalPlatformEntityFetcher;
            
            if (fetcher is not null)
            {
                // If this check fails, the filters, page and count are ignored and the call below
                // returns the full, unpaged set.
                if (fetcher.CanFetchAllWithPagingAndFilters(dataType))
                {
                    var i = 
                        fetcher.FetchAllWithPagingAndFilters(dataType, filters, page, count, false);

                    // A null result becomes an empty array. Select casts each item to object, so a
                    // typed sequence can be returned as object[].
                    return i is null
                        ? new object[0]
                        : i.Select(o => (object)o).ToArray();
                }

                var allData =
                    fetcher.FetchAll(dataType, false);

                return allData is null
                    ? new object[0]
                    : allData.Select(o => (object)o).ToArray();
            }

            return new object[0];
        }

        public override object[] GetObjectsForReport()
        {
            Type dataType = this.ReportType;
            BaseExternalPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(dataType) as BaseExternalPlatformEntityFetcher;
            
            if (fetcher is not null)
            {
                var allData =
                    fetcher.FetchAll(dataType, false);

                return allData is null
                    ? new object[0]
                    : allData.Select(o => (object)o).ToArray();
            }

            return new object[0];
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        public string[] Category => _category;

        public EntityReportAction[] GetEntities(DataRow data)
        {
            try
            {
                // The as casts give null for any value that is not a string, so such a row takes
                // the empty-result path below.
                string typeString = data[TYPE_NAME_COL] as string;
                string idString = data[ID_COL] as string;
                Type entityType;
                if (String.IsNullOrEmpty(typeString) || String.IsNullOrEmpty(idString))
                    return new EntityReportAction[0];
                entityType = TypeUtilities.FindTypeByFullName(typeString, true);
                return new EntityReportAction[] { new EntityReportAction(entityType, idString) };
            }
            catch
            {
                return new EntityReportAction[0];
            }
        }

        public string[] GetKeyFields()
        {
            return new string[0];
        }
    }
}
