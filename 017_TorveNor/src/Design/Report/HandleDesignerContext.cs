/*
 * Callback that receives the user context and the report designer folder info, and returns
 * nothing.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report
{
    public delegate void HandleDesignerContext(AbstractUserContext userContext, ReportDesignerFolderInfo reportContext);
}
