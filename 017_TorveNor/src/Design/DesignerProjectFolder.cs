using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    /// <summary>
    /// Behaviour of the designer's project folders, where flows, rules, forms, reports and the
    /// other designed elements are kept. The special folders of the designer build on it.
    /// </summary>
    public class DesignerProjectFolder : DefaultFolderBehavior
    {
        public const string PROJECT_REPORT_FILE_NAME = "ProjectReport.html";

        /// <summary>
        /// An action that downloads the documentation of a module's project, rendered from the
        /// project documentation template of the designer settings.
        /// </summary>
        public static BaseActionType GetCreateProjectDocForModuleAction(string moduleName, string category)
        {
            FileInfoData fileInfo = new FileInfoData()
            {
                FileName = PROJECT_REPORT_FILE_NAME,
                FileExtension = "html"
            };

            return new DownloadFileAction(
                "Create Project Documentation",
                "Downloads the documentation of the project",
                category,
                new InvokeServiceMethodWithReturn<FileData>((userContext, entityId) => ProjectConversionService.Instance.GenerateReportForModule(userContext, moduleName)),
                fileInfo)
            {
                AllowGroupActions = false
            };
        }

        /// <summary>
        /// The actions that create the designed elements (flows, rules, forms, pages, reports and
        /// texts) in the given folder.
        /// </summary>
        protected BaseActionType[] GetDesignerActions(Folder folder, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new CreateFlowAction() { FolderId = folder.FolderID },
                new CreateRuleAction() { FolderId = folder.FolderID },
                new CreateTableAction() { FolderId = folder.FolderID },
                new CreateTreeRuleAction(folder.FolderID),
                new CreateFormAction() { FolderId = folder.FolderID },
                new CreateUserControl() { FolderId = folder.FolderID },
                new CreateDataRepeaterControl() { FolderId = folder.FolderID },
                new CreatePageAction() { FolderId = folder.FolderID },
                new CreateReportAction() { FolderId = folder.FolderID },
                new CreateTextMergeAction() { FolderId = folder.FolderID }
            };
        }
    }
}
