/*
 * Keeps a ReportSnapshot registration row for each report that has snapshots enabled, linking the
 * report id to the report's generated data type. It captures the rows of a report run into
 * instances of that type, each tagged with a snapshot name and time, and reads them back by name.
 * SetReportSnapshot chooses between adding, deleting and replacing the registration from the
 * report's EnableSnapshot and NeedUpdateStructure flags. The capture and read methods resolve the
 * snapshot type from the report's FullGeneratedDatatypeName and require it to derive from
 * BaseReportSnapshot before querying through DynamicORM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Reflection;

namespace TorveNor.Design.Report.Service
{
    public class ReportSnapshotService : IReportSnapshotService
    {
        #region Public

        /// <summary>
        /// Prefix used only by IsUniqueSnapshotTypeName; for example the name "Sales" is matched as
        /// "ReportSnapshotTypes.Sales".
        /// </summary>
        private const string SNAPSHOT_NAMESPACE = "ReportSnapshotTypes";

        private Log log = new Log("Reports");

        public static IReportSnapshotService Instance
        {
            get
            {
                // The lambda is the factory handed to ServicesHolder; the static GetSnapshot
                // reaches the service through this property because it has no instance of its own.
                return ServicesHolder.GetService<IReportSnapshotService>(() => { return new ReportSnapshotService(); });
            }
        }
        public void SetReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId)
        {
            // HasSnapshot runs first and throws when reportId is not a registered report, so none
            // of the branches below is reached for an unknown id.
            bool hasSnapshot = this.HasSnapshot(userContext, reportId);
            // Enabled with no registration adds one; disabled with a registration deletes it;
            // enabled with a registration and NeedUpdateStructure replaces it; every other
            // combination, such as enabled and registered with no structure change, does nothing.
            if(report.EnableSnapshot && !hasSnapshot)
            {
                this.AddReportSnapshot(userContext, report, reportId);
            }
            else if(!report.EnableSnapshot && hasSnapshot)
            {
                this.DisableReportSnapshot(userContext, reportId);
            }
            else if(report.EnableSnapshot && hasSnapshot && report.NeedUpdateStructure)
            {
                this.UpdateReportSnapshot(userContext, report, reportId);
            }
        }
        public void AddReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null or empty", nameof(reportId));
            if (report == null)
                throw new ArgumentException("report cannot be null", nameof(report));
            // The check is on GeneratedDataTypeName, but the row below stores
            // FullGeneratedDatatypeName.
            if(string.IsNullOrEmpty(report.GeneratedDataTypeName))
                throw new LoggedException("DataType Name must be specified");

            ORM<ReportSnapshot> orm = new();
            // The registration row pairs the report id with the full type name; capture and read
            // methods derive the type from the report definition instead.
            ReportSnapshot reportSnapshot = new(reportId, report.FullGeneratedDatatypeName);
            orm.Store(reportSnapshot);
        }
        public void UpdateReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null or empty", nameof(reportId));
            if (report == null)
                throw new ArgumentException("report cannot be null", nameof(report));
            // Replacement is delete then add with no enclosing transaction, so if the add throws,
            // the report is left without a registration.
            DisableReportSnapshot(userContext, reportId);
            AddReportSnapshot(userContext, report, reportId);
        }

        public void DisableReportSnapshot(AbstractUserContext userContext, string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null or empty", nameof(reportId));
            ORM<ReportSnapshot> orm = new();
            // Removes only the registration row keyed by the report id; rows already captured into
            // the snapshot type's own table are not touched here.
            orm.Delete(reportId);
        }

        public bool IsUniqueSnapshotTypeName(AbstractUserContext userContext, string snapshotTypeName, string reportId)
        {
            DynamicORM dynORM = new();
            // Called before the query is built, as in HasSnapshot.
            dynORM.CheckType(typeof(ReportSnapshot), true);
            string snapshotTypeFullName = string.Format("{0}.{1}", SNAPSHOT_NAMESPACE, snapshotTypeName);
            // The table name is read from the ORM entity attribute, whereas HasSnapshot writes
            // "report_snapshot" literally.
            string tableName = ORMEntityAttribute.Of(typeof(ReportSnapshot)).GetTableName(typeof(ReportSnapshot));
            // Counts registrations whose type name matches but which belong to other reports, so
            // the report's own registration never makes its name non-unique; the report id
            // condition goes through KeyFieldConverter.
            SimpleSelectStatement selectStatement = new(tableName, new AbstractWhereSet[] {
                new AndWhereSet(new FieldWhereCondition("snapshot_type_full_name", QueryMatchType.Equals, snapshotTypeFullName),
                new FieldWhereCondition("report_registration_id", QueryMatchType.DoesNotEqual, reportId)
                {
                   FieldConverter = new KeyFieldConverter()
                })}, new List<string>());
            long countRep = dynORM.RunQueryForCount(selectStatement);
            // True only when no other report uses the name.
            return countRep == 0;
        }

        public bool IsExistSnapshotName(AbstractUserContext userContext, string reportId, string snapshotName)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null nor empty", nameof(reportId));
            if (string.IsNullOrEmpty(snapshotName))
                throw new ArgumentException("snapshotName cannot be null nor empty", nameof(snapshotName));
            // The type comes from the report definition, so a report whose name has no loaded type
            // yields null and the exception below.
            Type typeSnapshot = this.GetTypeSnapshot(userContext, reportId);
            if (typeSnapshot == null)
                throw new LoggedException($"Report {reportId} does not have snapshot");
            if (!typeSnapshot.IsSubclassOf(typeof(BaseReportSnapshot)))
                throw new LoggedException($"Snapshop type{typeSnapshot.Name} is not subclass of BaseReportSnapshot");

            DynamicORM orm = new DynamicORM();
            SimpleSelectStatement statement = orm.GetSelectStatement(typeSnapshot);
            // Any row of the snapshot type with this name counts, so the result is true after the
            // first captured row.
            statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("snapshot_name", QueryMatchType.Equals, snapshotName)));
            long count = orm.RunQueryForCount(statement);
            return count > 0;
        }

        public bool HasSnapshot(AbstractUserContext userContext, string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null nor empty", nameof(reportId));
            // A missing registration and a registration that is not a report throw different
            // LoggedExceptions before the snapshot table is queried.
            ElementRegistration elementRegistration = DaltaBex.ConfigSerivce.GetByID(userContext, reportId);
            if (elementRegistration == null)
                throw new LoggedException($"ElementRegistration '{reportId}' was not found");
            if (!elementRegistration.ElementAttribute.Contains(ElementType.Report))
                throw new LoggedException("elementregistration is not a report");
            ORM<ReportSnapshot> orm = new();
            orm.CheckType(typeof(ReportSnapshot), true);
            SimpleSelectStatement selectStatement = new("report_snapshot");
            // The id condition uses KeyFieldConverter, the same as in IsUniqueSnapshotTypeName.
            selectStatement.WhereSets.Add(new AndWhereSet(
                new FieldWhereCondition("report_registration_id", QueryMatchType.Equals, reportId)
                {
                    FieldConverter = new KeyFieldConverter()
                }));
            long countRep = orm.RunQueryForCount(selectStatement);
            return countRep > 0;
        }

        public string GetTypeFullNameSnapshot(AbstractUserContext userContext, string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null nor empty", nameof(reportId));
            // Reads the type name from the loaded report rather than from the ReportSnapshot row,
            // so a name is returned even when no registration exists.
            var report = ReportHelper.LoadReport(userContext, reportId);
            if (report == null)
                throw new LoggedException($"Report '{reportId}' was not found");
            return report.FullGeneratedDatatypeName;
        }

        public Type GetTypeSnapshot(AbstractUserContext userContext, string reportId)
        {
            string typeFullName = this.GetTypeFullNameSnapshot(userContext, reportId);
            // An empty name gives null without a type search; a non-empty name is resolved by
            // TypeUtilities.
            if (!string.IsNullOrEmpty(typeFullName))
                return TypeUtilities.FindTypeByFullName(typeFullName);
            return null;
        }

        public DefinedDataStructure GetDefinedDataStructureSnapshot(AbstractUserContext userContext, string reportId)
        {
            string typeFullName = this.GetTypeFullNameSnapshot(userContext, reportId);
            ORM<DefinedDataStructure> orm = new ORM<DefinedDataStructure>();
            // The structure is fetched using the report's full type name as its key; the name is
            // passed on without an emptiness check.
            return orm.Fetch(typeFullName);
        }

        public void CaptureSnapshot(AbstractUserContext user, ReportDefinition report, string snapshotName)
        {
            // A null folderId is passed on to the folder-aware overload.
            this.CaptureSnapshot(user, report, snapshotName, null);
        }

        public void CaptureSnapshot(AbstractUserContext user, ReportDefinition report, string snapshotName, string folderId)
        {
            // Runs the report and takes its displayed column field names as the list of fields
            // copied into each snapshot entity.
            ViewReportResultData viewReport = ReportHelper.GetViewResultReportData(report, null, folderId, null, true);
            this.CaptureSnapshot(user, report.RegistrationID, snapshotName, viewReport.Rows, viewReport.Columns.Select(c => c.FieldName).ToArray());
        }

        private void CaptureSnapshot(AbstractUserContext userContext, string reportId, string snapshotName, ReportRow[] rows, string[] cols)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentException("reportId cannot be null nor empty", nameof(reportId));
            if (string.IsNullOrEmpty(snapshotName))
                throw new ArgumentException("snapshotName cannot be null nor empty", nameof(snapshotName));
            // An empty result returns before the snapshot type is checked, so a report with no
            // rows captures nothing and raises no error even without a snapshot type.
            if (rows.Length == 0)
                return;
            Type typeSnapshot = this.GetTypeSnapshot(userContext, reportId);
            if (typeSnapshot == null)
                throw new LoggedException($"Report {reportId} does not have snapshot");
            if (!typeSnapshot.IsSubclassOf(typeof(BaseReportSnapshot)))
                throw new LoggedException($"Snapshop type{typeSnapshot.Name} is not subclass of BaseReportSnapshot");

            DynamicORM orm = new DynamicORM();
            // One timestamp is taken for the whole capture, so every row stored under this name
            // carries the same SnapshotDateTime.
            DateTime captureTime = DateUtilities.Now();
            foreach (ReportRow row in rows)
            {
                DataPair[] pairs = row.Data;
                // Activator.CreateInstance needs a public parameterless constructor on the
                // generated type.
                IORMEntity entity = (IORMEntity)Activator.CreateInstance(typeSnapshot);
                (entity as BaseReportSnapshot).SnapshotName = snapshotName;
                (entity as BaseReportSnapshot).SnapshotDateTime = captureTime;
                (entity as BaseReportSnapshot).SnapshotType = typeSnapshot.FullName;
                // Only pairs whose names appear in cols are copied; property lookup by name is
                // case-sensitive.
                foreach (DataPair pair in pairs.Where(d=>cols.Contains(d.Name)))
                {
                    PropertyInfo property = entity.GetType().GetProperty(pair.Name);
                    // Earlier rows have already been queued by then, so a mismatch in a later row
                    // can leave a partial capture.
                    if (property == null)
                        throw new LoggedException($"The structures of report and its snapshot {reportId} are different");
                    Type type = TypeUtilities.FindTypeByFullName(property.PropertyType.FullName);
                    // OutputValue is converted to the property's type before it is assigned.
                    object convertValue = TypeUtilities.ChangeType(pair.OutputValue, type);
                    property.SetValue(entity, convertValue);
                }
                // Rows go through DynamicORM's automatic batch insert one entity at a time, using
                // a ten-second TimeSpan.
                orm.AutoBatchInsert(entity, TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Returns the raw table of every stored row for the name, or null when the query returns
        /// no DataSet.
        /// </summary>
        internal static DataTable GetSnapshot(AbstractUserContext userContext, string reportId, string snapshotName)
        {
            Type typeSnapshot = Instance.GetTypeSnapshot(userContext, reportId);
            if (typeSnapshot == null)
                throw new LoggedException($"Report {reportId} does not have snapshot");
            if (!typeSnapshot.IsSubclassOf(typeof(BaseReportSnapshot)))
                throw new LoggedException($"Snapshop type{typeSnapshot.Name} is not subclass of BaseReportSnapshot");
            // IsExistSnapshotName resolves and checks the type again, so the report is loaded
            // twice before the query runs.
            if (!Instance.IsExistSnapshotName(userContext, reportId, snapshotName))
                throw new LoggedException($"Report {reportId} does not have snapshot with name {snapshotName}");

            DynamicORM orm = new DynamicORM();
            SimpleSelectStatement statement = orm.GetSelectStatement(typeSnapshot);
            statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("snapshot_name", QueryMatchType.Equals, snapshotName)));
            DataSet ds = orm.RunQuery(statement);
            if (ds == null)
                return null;
            return ds.Tables[0];
        }

        public ReportSnapshotContext GetSnapshotContext(AbstractUserContext userContext, string reportId, string snapshotName)
        {
            Type typeSnapshot = this.GetTypeSnapshot(userContext, reportId);
            if (typeSnapshot == null)
                throw new LoggedException($"Report {reportId} does not have snapshot");
            if (!typeSnapshot.IsSubclassOf(typeof(BaseReportSnapshot)))
                throw new LoggedException($"Snapshop type{typeSnapshot.Name} is not subclass of BaseReportSnapshot");
            if (!this.IsExistSnapshotName(userContext, reportId, snapshotName))
                throw new LoggedException($"Report {reportId} does not have snapshot with name {snapshotName}");

            ReportSnapshotContext contx = new ReportSnapshotContext();
            contx.ReportId = reportId;
            contx.SnapshotName = snapshotName;
            DynamicORM orm = new DynamicORM();
            SimpleSelectStatement statement = orm.GetSelectStatement(typeSnapshot);
            statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("snapshot_name", QueryMatchType.Equals, snapshotName)));
            
            List<ReportColumnInfo> columns = new List<ReportColumnInfo>();
            List<ReportRow> rows = new List<ReportRow>();

            // Unlike GetSnapshot, the result of RunQuery is used here without a null check.
            DataTable dt = orm.RunQuery(statement).Tables[0];
            
            ReportDefinition report = ReportHelper.LoadReport(userContext, reportId);
            foreach(DataColumn col in dt.Columns)
            {
                // Columns are matched to report columns with case-sensitive equality; table
                // columns not in the report, such as the snapshot name and time, get no column
                // info.
                ReportColumn reportColumn = report.Columns.FirstOrDefault(c => c.FieldData.Name == col.ColumnName);
                if (reportColumn != null)
                {
                    ReportColumnInfo vrcol = new ReportColumnInfo(reportColumn);
                    columns.Add(vrcol);
                }
            }
            contx.Columns = columns.ToArray();

            foreach(DataRow dr in dt.Rows)
            {
                List<DataPair> pairs = new List<DataPair>();
                foreach (DataColumn col in dt.Columns)
                {
                    // The row loop matches names ignoring case, so a table column "amount" against
                    // a report field "Amount" gets data pairs but no entry in Columns.
                    if (Array.Exists(report.Columns, c => c.FieldData.Name.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase)))
                    {
                        // The data type comes from the report's current column definition, so
                        // values are formatted with today's column settings rather than those in
                        // place at capture time.
                        pairs.Add(report.BuildDataPairFromObject(dr, col.ColumnName, col.ColumnName, report.GetColumnByField(col.ColumnName).FieldData.DataType,true));
                    }
                }
                ReportRow row = new ReportRow() { Data = pairs.ToArray() };
                rows.Add(row);
            }
            
            contx.Rows = rows.ToArray();
            return contx;
        }

        public string[] GetSnapshotNames(AbstractUserContext userContext, string reportId, DateTime? fromDate, DateTime? toDate)
        {
            Type typeSnapshot = this.GetTypeSnapshot(userContext, reportId);
            // Unlike the other readers, a missing type yields an empty array instead of an
            // exception.
            if (typeSnapshot == null)
                return new string[] { };
            if (!typeSnapshot.IsSubclassOf(typeof(BaseReportSnapshot)))
                throw new LoggedException($"Snapshop type{typeSnapshot.Name} is not subclass of BaseReportSnapshot");

            DynamicORM orm = new DynamicORM();
            SimpleSelectStatement statement = orm.GetSelectStatement(typeSnapshot);
            // Selecting only snapshot_name with Distinct returns each name once, however many rows
            // were captured under it.
            statement.Fields.Add("snapshot_name");
            if (fromDate.HasValue)
                statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("snapshot_date_time", QueryMatchType.GreaterThanOrEqualTo, fromDate.Value)));
            if (toDate.HasValue)
                statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("snapshot_date_time", QueryMatchType.LessThanOrEqualTo, toDate.Value)));
            statement.Distinct = true;
            DataSet ds = orm.RunQuery(statement);

            List<string> snapshotNames = new List<string>();
            if (ds != null)
            {          
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    // Rows with a null name are skipped, so the array holds only non-null names in
                    // the order the query returns them.
                    if (!r.IsNull("snapshot_name"))
                    {
                        snapshotNames.Add((string)r["snapshot_name"]);
                    }
                }
            }
            return snapshotNames.ToArray();
        }
        #endregion Public
        #region Private
        #endregion Private
    }
}
