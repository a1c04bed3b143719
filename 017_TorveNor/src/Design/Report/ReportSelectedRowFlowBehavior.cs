using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Flow type run when a report row is selected.
    /// </summary>
    public class ReportSelectedRowFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Report Selected Row Flow";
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

        public override bool ShowFlowInputData(Flow.Flow f)
        {
            // The input is fixed and supplied by the report.
            return false;
        }

        /// <summary>
        /// Always gives the two inputs the report view passes when a row is selected: the
        /// report's FolderId and the row as a DynamicDataRow named SelectedRow.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] inputs = new DataDescription[2];
            inputs[0] = new DataDescription(typeof(string), "FolderId", false);
            inputs[1] = new DataDescription(typeof(DynamicDataRow), "SelectedRow", false);

            return inputs;
        }

        public override string GetDescription()
        {
            return null;
        }
    }
}
