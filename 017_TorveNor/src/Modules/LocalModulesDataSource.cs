/*
 * Builds a report data source with one row per module that ModulesHelper reports. Each row holds a
 * cleaned display name, the description, install state, versions and the license flag. The raw
 * module name is stored separately as InternalModuleName. That raw name is the key field, and
 * GetEntities passes it to AvailableModule, linking each report row to the entity that carries the
 * install action.
 */
using TorveNor.Design.Report;
using RenroNix.Modules;
using System;
using System.Data;

namespace TorveNor.Modules
{
    [AutoRegisterReportElement("Available Modules", new string[] { "Common" })]
    public class LocalModulesDataSource : AbstractCustomDataSource, IReportFilterActionProvider, IReportFilter
    {
        // Every field in ReportFields uses this table name.
        private static string TABLE = "MODULES";

        public override bool Applies(ReportDefinition definition)
        {
            // The source is offered only for definitions that have no data sources or filters yet.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {           
            DataTable newTable = new DataTable();

            // Columns come from ReportFields, so each name assigned to a row below must match one
            // of those fields or the row indexer throws.
            newTable.Columns.AddRange(GetColumnsFromReportFields(ReportFields));

            TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext = new TorveNor.ServiceLayer.Utilities.SystemUserContext();

            ServiceLayer.Services.Module.ModuleInfo[] modules = ModulesHelper.GetModuleInfos();

            // If GetModuleInfos returns null, the result is an empty table that still has its
            // columns, not an exception.
            foreach (ServiceLayer.Services.Module.ModuleInfo module in modules ?? new ServiceLayer.Services.Module.ModuleInfo[0])
            {
                DataRow row = newTable.NewRow();

                // Only the displayed name is cleaned; the untouched name is kept in
                // InternalModuleName.
                row["ModuleName"] = ModulesHelper.CleanDecisionsFromModuleName(module.ModuleName);
                row["ModuleDescription"] = module.Description;
                row["IsInstalled"] = module.Installed;
                row["InstalledVersion"] = module.InstalledVersion;
                row["AvailableVersion"] = module.Version;
                row["RequiresLicense"] = module.RequiresLicense;

                // The raw name is kept because GetEntities and GetKeyFields identify the module by
                // it.
                row["InternalModuleName"] = module.ModuleName;
                newTable.Rows.Add(row);
            }

            return newTable;
        }

        // Each read builds a new array, and its order sets the column order of the table GetData
        // returns.
        public override ReportFieldData[] ReportFields
        {
            get
            {

                return new ReportFieldData[] {
                    new ReportFieldData(TABLE, "ModuleName", typeof (string)),
                    new ReportFieldData(TABLE, "ModuleDescription", typeof (string)), 
                    new ReportFieldData(TABLE, "IsInstalled", typeof (bool)),                                         
                    new ReportFieldData(TABLE, "InstalledVersion", typeof(String)),
                    new ReportFieldData(TABLE, "AvailableVersion", typeof(String)),
                    new ReportFieldData(TABLE, "RequiresLicense", typeof(bool)),
                    new ReportFieldData(TABLE, "InternalModuleName", typeof(String))
                };
            }
        }

        // The value is cast to a string, matching the raw module name that GetData writes into
        // that column.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[] {
                new EntityReportAction(typeof(AvailableModule), (String) data["InternalModuleName"])
            };
        }

        // Rows are keyed by the raw module name rather than by the cleaned display name.
        public String[] GetKeyFields()
        {
            return new string[] { "InternalModuleName" };
        }
    }
}
