using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions;
using System.Linq;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A report output flow behavior for export handling. It keeps the base input declarations and
    /// adds a FileData input named "ExcelFile". It opts out of recent results, supplies its own
    /// gallery icon and returns no description.
    /// </summary>
    public class ExportedReportFlowBehavior : ReportOutputFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Export Report Handler Flow";
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Union appends the ExcelFile description and drops duplicates by DataDescription
        /// equality, so an equal entry already declared by the base is not added twice.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            return base.ProcessInputDeclaration(flow, inputData).Union(new[] {
                new DataDescription(typeof(FileData), "ExcelFile")
            }).ToArray();
        }

        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|report-export.svg";
            }
        }

        public override string GetDescription()
        {
            return null;
        }
    }
}
