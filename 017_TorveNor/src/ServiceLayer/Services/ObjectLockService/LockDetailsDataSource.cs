/*
 * Supplies the current object locks to a report. With clustering on, they are fetched from the
 * lock table through ObjectLockService.orm. Otherwise they come from the values of
 * ObjectLockService.cache on this server.
 */
using System.Linq;
using System.Web;

using TorveNor.Design.Report;
using TorveNor.Utilities.Logging;
using System.Net.WebSockets;
using Serilog;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.ObjectLockService
{
    [TorveNor.Design.Report.AutoRegisterReportElement("Lock Service Details", new string[] { "Infrastructure" })]
    public class LockDetailsDataSource : TorveNor.Design.Report.ObjectCustomDataSource<LockDetails>
    {
        public override object[] GetObjectsForReport()
        {
            if (ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering)
                return ObjectLockService.orm.Fetch(false, runChecksum: false);
            return ObjectLockService.cache.Values.ToArray();
        }

        public override bool FlattenRelatedObjects { get { return false; } }
    }
}
