/*
 * Declares a flow type that users can set, with a fixed name and category. It is kept out of
 * recent results and gives no description text.
 */
using TorveNor.Design.Flow;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Flow type run from a report column action (see RunFlowInlineField).
    /// </summary>
    public class ReportFieldActionFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Report Field Action Flow";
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

        public override bool IsUserSettable
        {
            get { return true; }
        }

        /// <summary>
        /// Returns null rather than an empty string, so any code that shows the description has to
        /// allow for a missing value.
        /// </summary>
        public override string GetDescription()
        {
            return null;
        }
    }
}
