using TorveNor.Design.Report.OutputTemplate;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// System folder holding the report output templates.
    /// </summary>
    public class ReportOutputTemplateFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is ReportOutputTemplate;
        }
    }
}
