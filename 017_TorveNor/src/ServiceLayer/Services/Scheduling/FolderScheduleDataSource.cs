/*
 * Report data source that lists a folder's computed schedule intervals over a window around the
 * current time. The window width comes from two stored day counts.
 */
using System;
using TorveNor.Design.Report;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [AutoRegisterReportElement("Folder Schedules", new String[]{"Common"})]
    public class FolderScheduleDataSource: ObjectCustomDataSource<CalculationResult>, IFolderAwareFilter
    {
        // Days before now where the reported window begins.
        [WritableValue]
        private int startDaysBeforeNow = 60;//2 Months

        // Days after now where the reported window ends.
        [WritableValue]
        private int endDaysAfterNow = 1095;//3 Years

        [PropertyClassification(new string[] { "Data to compute" })]
        public int StartDaysBeforeNow
        {
            set { startDaysBeforeNow = value; }
            get { return startDaysBeforeNow; }
        }

        [PropertyClassification(new string[] { "Data to compute" })]
        public int EndDaysAfterNow
        {
            set { endDaysAfterNow = value; }
            get { return endDaysAfterNow; }
        }
        

        public override object[] GetObjectsForReport()
        {
            // With no folder set, the data source returns an empty array without calling the
            // scheduling service.
            if (string.IsNullOrEmpty(this.FolderId))
                return new CalculationResult[0];

            // With the defaults, the window runs from 60 days before now to 1095 days after. Now
            // is read separately for each bound.
            return SchedulingService.Instance.ComputeSchedule(UserContextHolder.GetRootUserContext(), this.FolderId, DateUtilities.Now().Subtract(TimeSpan.FromDays(this.startDaysBeforeNow)), DateUtilities.Now().AddDays(this.endDaysAfterNow));            
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        [PropertyHidden]
        public string FolderId
        {
            get;
            set;
        }
    }
}
