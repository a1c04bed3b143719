using TorveNor.Design.Flow;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// Flow type of the flows made in the report distribution folder, which send reports out.
    /// </summary>
    public class ReportDistributionFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Report Distribution Flow";
            }
        }

        public override string Category
        {
            get
            {
                return "For Reports/Pages";
            }
        }

        public override bool IncludeInRecentResults
        {
            get { return false; }
        }
    }
}
