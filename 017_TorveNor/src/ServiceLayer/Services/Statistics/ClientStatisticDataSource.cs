/*
 * Exposes client statistics to the report designer in two ways: as an ORM-backed source over the
 * stored ClientStatistic rows, and as a custom source that gathers statistics live from each
 * started server instance. The per-instance source declares its columns in ReportFields and builds
 * a DataTable from them in GetData. It then fills one row for each statistic returned by each
 * instance's inter-server call, and tags every row with that instance's id, instance name and
 * server name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using System.Data;
using TorveNor.ServiceLayer.Services.ServerManagement;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    /// <summary>
    /// Reports over the stored ClientStatistic records through the generic ORM report source; the
    /// constructor only turns on ExposeActions.
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Statistics Data Source", new[] { "Infrastructure" })]
    public class ClientStatisticDataSource : BaseORMReportSource<ClientStatistic>
    {

        public ClientStatisticDataSource() 
        {
            ExposeActions = true;
        }
    }

    [Writable]
    [AutoRegisterReportElement("Client Statistics By Instance Data Source", new[] { "Hosting" })]
    public class ClientStatisticByInstanceDataSource : AbstractCustomDataSource
    {
        // Table label given to every field in ReportFields, so all columns of this source share
        // one table name.
        private const string TABLE_NAME = "instance_client_stat";
        
        public ClientStatisticByInstanceDataSource() : base()
        {            
            Name = "Statistics by Instance";
        }

        // Offered only when HasDataSourcesOrFilters is false for the definition, so this source
        // can only be the first element of a report.
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();            
        }

        Log log = new Log(typeof(ClientStatisticByInstanceDataSource));
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null)
            {
                table = new DataTable();
            }
            
            // Column names created here must match the keys written to each row below. A key with
            // no matching column throws inside the try, and the rest of that instance's rows are
            // dropped with a warning.
            table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

            // ToArray takes a snapshot of the instances whose Status is Started before any remote
            // call is made.
            foreach (ServerInstance s in ServerInstanceService.Instance.GetAll(UserContextHolder.GetCurrent()).Where(s => s.Status == InstanceStatus.Started).ToArray())
            {
                try
                {
                    // A failure for one instance is caught below and logged as a warning, so the
                    // report still returns the rows gathered from the other instances.
                    ClientStatistic[] stats = InterServerCommunicationProxy.GetInstanceClientStatistics(s);
                    foreach (ClientStatistic stat in stats)
                    {
                        DataRow row = table.NewRow();
                        row["instance_id"] = s.HostInstanceId;
                        row["InstanceName"] = s.InstanceName;
                        row["ServerName"] = s.ServerName;
                        // EntityId goes into the Id column; EndDateTime, AlternateId,
                        // FlowTrackingId and the platform entity fields are not copied into the
                        // table.
                        row["Id"] = stat.EntityId;
                        row["SessionId"] = stat.SessionId;
                        row["DateTime"] = stat.DateTime;
                        row["UserId"] = stat.UserId;
                        row["ApplicationName"] = stat.ApplicationName;
                        row["SectionName"] = stat.SectionName;
                        row["SubSectionName"] = stat.SubSectionName;
                        row["ActionName"] = stat.ActionName;
                        row["TimeTakenInSeconds"] = stat.TimeTakenInSeconds;
                        row["EmailAddress"] = stat.EmailAddress;
                        table.Rows.Add(row);
                    }
                }
                catch
                {
                    log.Warn("The client statistics could not be retrieved on " + s);
                }
            }
            return table;
                     
        }

        // Builds a new array on every read. Each entry's second text is the column key used in
        // GetData, and its third text is the display label.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[] 
                {
                    new ReportFieldData(TABLE_NAME, "instance_id", "InstanceId", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "InstanceName", "Instance Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "ServerName", "Server Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "Id", "Client Statistic Id", typeof(String)),
                    new ReportFieldData(TABLE_NAME, "SessionId", "Session Id", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "DateTime", "DateTime", typeof(DateTime)),
                    new ReportFieldData(TABLE_NAME, "UserId", "User Id", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "ApplicationName", "Application Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "SectionName", "Section Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "SubSectionName", "Sub Section Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "ActionName", "Action Name", typeof(string)),
                    new ReportFieldData(TABLE_NAME, "TimeTakenInSeconds", "Time Taken In Seconds", typeof(int)),
                    new ReportFieldData(TABLE_NAME, "EmailAddress", "Email Address", typeof(string))
                };
            }
        }
    }
}
