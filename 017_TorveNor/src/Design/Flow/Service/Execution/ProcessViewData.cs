using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// What the pages of a process (flow tracking) folder show of it: the folder's name,
    /// description and state and the flow run it tracks.
    /// </summary>
    public class ProcessViewData
    {
        private readonly Folder folder;
        private readonly FlowTrackingFolderData folderData;

        public ProcessViewData(Folder folder)
        {
            this.folder = folder;
            this.folderData = folder.ExtensionData as FlowTrackingFolderData;
        }

        public string ProcessName => this.folder.EntityName;

        public string ProcessDescription => this.folder.EntityDescription;

        public string ProcessState => this.folder.State?.ToString();

        public string ProcessID => this.folderData?.FlowRunId;

        public string FlowId => this.folderData?.FlowId;

        public int PercentageComplete => this.folderData?.PercentComplete ?? 0;

        public DateTime? EndTime => this.folderData?.EndTime;

        /// <summary>
        /// A registered provider over the process data of the folder; null when there is no such
        /// folder.
        /// </summary>
        public static IContextProvider GetProcessViewContextProvider(string folderId)
        {
            Folder folder = new ORM<Folder>().Fetch(folderId);
            if (folder == null)
            {
                return null;
            }

            ReflectionContextProvider rcp = new ReflectionContextProvider(new ProcessViewData(folder));
            ContextProviderRegistration.RegisterContext(rcp);
            return rcp;
        }
    }
}
