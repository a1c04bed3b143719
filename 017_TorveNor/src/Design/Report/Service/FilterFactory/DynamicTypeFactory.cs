/*
 * Produces a report data source for each database-stored data structure type whose CLR type can be
 * resolved, leaving out any already present among the current filters. GetFilters gathers the
 * types from three structure tables, works out which names collide, then builds a
 * DynamicTypeDataSource closed over each type by reflection and gives it a unique name. No custom
 * filters are offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
// Ignore Spelling: orm

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class DynamicTypeFactory : IFilterFactory
    {
        private static Log log = new Log("Designers");
        #region IFilterFactory Members

        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters)
        {
            if (compositeSelectStatement == null)
            {
                throw new ArgumentNullException("compositeSelectStatement");
            }

            List<IReportFilter> result = new List<IReportFilter>();

            // Duplicate names are computed over the whole type list before the loop, so each
            // source can be renamed with knowledge of every other type sharing its name.
            List<Type> ormDynamicTypes = GetORMDynamicTypes();
            string[] duplicateTypeNames = FilterFactoryHelper.GetDuplicateTypeNamesFromTypes(ormDynamicTypes);

            foreach (Type type in ormDynamicTypes)
            {
                try
                {
                    // MakeGenericType throws for a type that does not derive from BaseORMEntity;
                    // that and any other creation failure is logged and only that type is skipped.
                    Type genericDynamicDataSource = typeof(DynamicTypeDataSource<>).MakeGenericType(type);
                    IReportDataSource filter = (IReportDataSource) Activator.CreateInstance(genericDynamicDataSource, new object[] { type });
                    filter.Name = FilterFactoryHelper.GetUniqueTypeNameFromType(type, filter.Name, duplicateTypeNames);
                    // The check uses DynamicTypeDataSource.Equals, so a source is dropped when one
                    // wrapping the same type is already present, whatever its name.
                    if (currentFilters.Where(f => f.Equals(filter)).Count() == 0)
                    {
                        //add the result to the list of filters
                        result.Add(filter);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "could not create datasource for type: "+type.FullName);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Queries the defined, leased and simple data structure tables with the same
        /// storage_option filter, matching the enum name of DatabaseStored, and resolves each
        /// stored full name to a Type; names that do not resolve are dropped, and a type found in
        /// more than one table is not merged.
        /// </summary>
        private List<Type> GetORMDynamicTypes()
        {
            //Build a WhereCondition and CompositeSelectStatement to only return types stored in the DB
            WhereCondition[] conditions = new WhereCondition[]
            {
                new FieldWhereCondition("storage_option",QueryMatchType.Equals,Enum.GetName(typeof(StorageOption), StorageOption.DatabaseStored))
            };

            List<Type> types = new List<Type>();
            ORM<DefinedDataStructure> generalORM = new ORM<DefinedDataStructure>();
            DefinedDataStructure[] definedReflectionData = generalORM.Fetch(conditions, false, false);
            types.AddRange(definedReflectionData.Select(d => d.DataTypeFullName.FindTypeByFullName(false)).Where(t => t != null));

            ORM<LeasedDataStructure> leasedORM = new ORM<LeasedDataStructure>();
            DefinedDataStructure[] leasedReflectionData = leasedORM.Fetch(conditions, false, false);
            types.AddRange(leasedReflectionData.Select(d => d.DataTypeFullName.FindTypeByFullName(false)).Where(t => t != null));

            ORM<SimpleDataStructure> simpleORM = new ORM<SimpleDataStructure>();
            SimpleDataStructure[] simpleReflectionData = simpleORM.Fetch(conditions, false, false);
            types.AddRange(simpleReflectionData.Select(d => d.DataTypeFullName.FindTypeByFullName(false)).Where(t => t != null));
  
            return types;
        }

        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters)
        {
            // Returns null rather than an empty array, so callers have to handle a null result.
            return null;
        }

        #endregion
    }
}
