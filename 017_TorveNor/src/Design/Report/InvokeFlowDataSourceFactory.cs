/*
 * Builds the report filter list, adding one flow-backed data source for each registered reporting
 * flow, and defines the extension data that holds each flow's report categories. The factory reads
 * the registrations whose behavior type is ReportingFlowDataSource from a named cache. It passes
 * each registration's id, entity name and categories to InvokeFlowDataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Report
{
    public class InvokeFlowDataSourceFactory : IFilterFactory
    {
        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters)
        {
            if (compositeSelectStatement == null)
            {
                throw new ArgumentNullException("compositeSelectStatement");
            }

            List<IReportFilter> filters = new List<IReportFilter>();
            // The cache predicate and the database where condition both select registrations by
            // the same behavior type name.
            foreach (ElementRegistration er in EntityCache<ElementRegistration>.GetCache("ReportFlowElements", er => er.BehaviorType == typeof(ReportingFlowDataSource).FullName, new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(ReportingFlowDataSource).FullName) }).AllEntities)
            {
                string[] categories = null;
                if (er.ExtensionData != null && er.ExtensionData is InvokeFlowExtensionData)
                {
                    categories = (er.GetExtensionData<InvokeFlowExtensionData>()).Categories;
                }

                // A missing or empty category list falls back to the single category "Flow
                // Reports".
                if (categories == null || categories.Length == 0)
                    categories = new string[] { "Flow Reports" };
                filters.Add(new InvokeFlowDataSource(er.ComponentRegistrationId, er.EntityName, categories));
            }
            // Current filters that implement IDuplicatableFilter are dropped, and the rest are
            // kept after the new flow data sources.
            filters.AddRange(currentFilters.Where(t => !(t is IDuplicatableFilter)));
            return filters.ToArray();
        }

        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters)
        {
            return null;
        }
    }

    [ExtensionForType(typeof(ElementRegistration))]
    public class InvokeFlowExtensionData : AbstractEntityExtensionData
    {
        [ORMField]
        private string categories = "Flow Reports";

        [Design.Properties.PropertyClassification(new string[] { "Action Setup" })]
        [System.Runtime.Serialization.DataMember]
        public string[] Categories
        {
            get
            {
                if (categories == null || categories.Length == 0)
                {
                    return new string[0];
                }

                if (!categories.Contains("\\"))
                {
                    return new string[] { categories };
                }
                else
                {
                    return categories.Split('\\');
                }
            }
            set 
            {
                if (value == null || value.Length == 0)
                {
                    categories = "";
                }
                else if (value.Length == 1)
                {
                    categories = value[0];
                }
                else
                {
                    categories = String.Join("\\", value);
                }
            }
        }

        /// <summary>
        /// Not offered for users to set directly; the reporting flow behavior attaches it to
        /// registrations.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }
}
