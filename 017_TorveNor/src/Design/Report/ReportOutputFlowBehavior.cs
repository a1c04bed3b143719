using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Flow type for report output handlers. The report hands its views to the flow as one input,
    /// a ReportOutputData named ReportData.
    /// </summary>
    public class ReportOutputFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Report Output Flow";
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

        public override bool ShowFlowInputData(Flow.Flow f)
        {
            // The input is fixed and supplied by the report.
            return false;
        }

        /// <summary>
        /// Ignores the declared inputs and gives the one input the report passes: the report views
        /// as a ReportOutputData named ReportData.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[] { new DataDescription(typeof(ReportOutputData), "ReportData") };
        }

        public override string GetDescription()
        {
            return null;
        }
    }
}
