/*
 * Defines the flow behavior for report group actions: it supplies a display name, a category and a
 * gallery icon, keeps such flows out of recent results, lets users set it, hides flow input data
 * and replaces whatever inputs a flow declares.
 */
using TorveNor.Design.Flow;
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Report
{
    public class ReportGroupActionFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Report Group Action Flow";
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
            return false;
        }

        /// <summary>
        /// Ignores both flow and inputData and returns a fresh one-element array, so every flow
        /// with this behavior takes exactly one DynamicDataRow input named SelectedReportData,
        /// whatever its own declaration says.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] inputs = new DataDescription[1];
            inputs[0] = new DataDescription(typeof(DynamicDataRow), "SelectedReportData", true);

            return inputs;
        }

        public override string GetDescription()
        {
            // No description text is supplied; null is returned.
            return null;
        }

        public override string CreateGalleryImage
        {
            get { return "behavior icons|report-action.svg"; }
        }
    }
}
