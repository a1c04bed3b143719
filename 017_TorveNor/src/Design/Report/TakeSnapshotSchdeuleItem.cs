/*
 * A hidden scheduled job that, when run, saves a snapshot of one report through ReportViewService
 * under a SystemUserContext. The two-argument constructor sets the report id and name, which carry
 * WritableValue. The parameterless constructor leaves both null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Service;

namespace TorveNor.Design.Report
{
    [Writable]
    internal class TakeSnapshotSchdeuleItem : IScheduledItem
    {
        [WritableValue]
        private string reportRegistrationId;
        [WritableValue]
        private string reportName;

        public TakeSnapshotSchdeuleItem()
        {

        }

        public TakeSnapshotSchdeuleItem(string reportRegistrationId, string reportName)
        {
            this.reportRegistrationId = reportRegistrationId;
            this.reportName = reportName;
        }

        private void DoSnapshot()
        {
            // For reportName "Sales" the snapshot is named "Sales-snapshot". The third argument is
            // passed as null.
            ReportViewService.Instance.SaveSnapshot(new SystemUserContext(), reportRegistrationId, null, string.Format("{0}-snapshot", reportName));
        }

        public void RunScheduledItem()
        {
            DoSnapshot();
        }

        public string ShortTypeName
        {
            get
            {
                return "Take Snapshot Job";
            }
        }

        public bool IsHidden => true;
    }
}
