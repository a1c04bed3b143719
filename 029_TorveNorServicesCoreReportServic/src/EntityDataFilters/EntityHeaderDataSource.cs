/*
 * Report source over entity header rows that turns each row into one entity action keyed by its id
 * and type name. It also filters out rows whose type name cannot be resolved to a known type.
 * GetEntities, GetKeyFields and IncludeRow all rely on the same two key columns.
 */
using System;
using System.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntityHeaderDataSource : BaseORMReportSource<EntityHeaderData>, ICustomFilter
    {
        private const string ENTITY_TYPE_NAME = "entity_type_name";
        private const string ENTITY_ID_NAME = "id";

        public EntityHeaderDataSource() : base()
        {
            this.ExposeActions = true;
        }

        public override EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            if (this.ExposeActions)
            {
                DataTable table = data.Table;
                // Returns no actions when actions are not exposed or when either key column is
                // missing from the row's table.
                if (table.Columns.Contains(ENTITY_TYPE_NAME) && table.Columns.Contains(ENTITY_ID_NAME))
                {
                    string entityTypeName = data[ENTITY_TYPE_NAME] as string;
                    string dataField = ENTITY_ID_NAME;
                    return new EntityReportAction[]{
                        new EntityReportAction{
                            // The as casts yield null for a non-string id or type name rather than
                            // throwing.
                            EntityID = data[dataField] as string,
                            EntityTypeName = entityTypeName
                        }
                    };
                }
                else
                    return new EntityReportAction[0];
            }
            else
                return new EntityReportAction[0];
        }

        public override string[] GetKeyFields()
        {
            return new string[] { ENTITY_ID_NAME, ENTITY_TYPE_NAME };
        }

        public bool Applies(ReportDefinition definition)
        {
            return true;
        }

        public bool IncludeRow(System.Data.DataRow row)
        {
            // Rows with no type name are kept; only a type name that is present but cannot be
            // found by full name drops the row.
            if (row.IsNull(ENTITY_TYPE_NAME))
                return true;
            object oTypeName = row[ENTITY_TYPE_NAME];

            if (oTypeName == null)
                return true;

            return TypeUtilities.FindTypeByFullName(oTypeName.ToString(), true) != null;
        }
    }
}
