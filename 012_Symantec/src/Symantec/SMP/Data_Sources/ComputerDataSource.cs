/*
 * Supplies a report data source built on the vComputer view of the SMP database. FilterApplies is
 * true only for a statement with no primary table or an empty table name. Apply sets that table to
 * vComputer with ten columns. The Driver property supplies the connection the query runs on, and
 * only the Name column is offered as a report field.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;

namespace Symantec.SMP.Data_Sources {
    [Writable]
    [AutoRegisterReportElement("Computer Data", "Symantec SMP")]
    public class ComputerDataSource : ReportFilterSourceBase {

        /// <summary>
        /// Assigns a new primary table object, so fields added to any earlier primary table are not
        /// carried over.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement) {
            statement.PrimaryTable = new CompositeSelectStatement.TableDefinition("vComputer");
            CompositeSelectStatement.TableDefinition vComputerTable = statement.PrimaryTable;
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Guid", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Name", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Domain", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("User", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("OS Name", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("OS Version", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("IP Address", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Server", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("MAC Address", true));
            vComputerTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("System Type", true));
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect) {
            // A fresh statement with PrimaryTable null gives true, while one whose table is
            // already vComputer gives false.
            return jSelect.PrimaryTable == null || string.IsNullOrEmpty(jSelect.PrimaryTable.TableName);
        }

        /// <summary>
        /// A new array is built on each read, and it lists only Name even though Apply selects ten
        /// columns.
        /// </summary>
        public override ReportFieldData[] ReportFields =>
            new ReportFieldData[] { new ReportFieldData("Name", "Name", typeof(string)) };

        public override IReportDataDriver Driver {
            get {
                // With no driver assigned, a new external driver is built on every read, each
                // using the CMDB connection string of the SMP settings.
                if(_driver == null) {
                    return new ExternalDataDriver(new MSSQLDatabaseInterface(), ModuleSettingsAccessor<SMPSettings>.GetSettings().CMDBConnectionString);
                } else {
                    // An assigned driver is returned as it is, and the SMP settings are not read.
                    return _driver;
                }
            }
        }
    }
}
