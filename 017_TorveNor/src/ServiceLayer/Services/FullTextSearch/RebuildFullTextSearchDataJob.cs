/*
 * Scheduled job that rebuilds the full-text search data by calling
 * FullTextSearchDataHelper.ReBuildingFullTextData on every run. It reports a fixed short type name
 * and marks itself hidden.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace TorveNor.ServiceLayer.Services.FullTextSearch
{
    public class RebuildFullTextSearchDataJob:IScheduledItem
    {
        #region IScheduledItem Members

        public void RunScheduledItem()
        {
            FullTextSearchDataHelper.ReBuildingFullTextData();
        }

        public string ShortTypeName
        {
            get { return "Rebuild Full Text Search Job"; }
        }

        public bool IsHidden
        {
            get { return true; }
        }

        #endregion
    }
}
