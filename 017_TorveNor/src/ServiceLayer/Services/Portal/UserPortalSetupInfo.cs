using System.Runtime.Serialization;
using TorveNor.Design;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// What the portal needs when it starts for a user: the settings, the user's account, folders
    /// and global actions, the startup form or page and the branding. Folder and action members are
    /// filled only for the portal itself, not for running a single flow.
    /// </summary>
    [DataContract]
    public class UserPortalSetupInfo
    {
        [DataMember]
        public PortalSettings Settings { get; set; }

        [DataMember]
        public DesignerSettings DesignerSettings { get; set; }

        [DataMember]
        public BasicPortalSetupInfo BasicSetupInfo { get; set; }

        [DataMember]
        public Account UserAccount { get; set; }

        [DataMember]
        public string UserDisplayName { get; set; }

        [DataMember]
        public string TimeZoneInformation { get; set; }

        [DataMember]
        public bool UseTimeZoneTranslation { get; set; }

        [DataMember]
        public FolderForTree HomeFolder { get; set; }

        [DataMember]
        public FolderForTree[] RootFolders { get; set; }

        [DataMember]
        public BaseActionType[] GlobalActions { get; set; }

        [DataMember]
        public ActionHeader[] GlobalActionHeaders { get; set; }

        [DataMember]
        public string DefaultFolderID { get; set; }

        [DataMember]
        public string DefaultFolderName { get; set; }

        [DataMember]
        public FolderViewData DefaultFolderViewData { get; set; }

        [DataMember]
        public EntityIdentifier[] AccountsCanImpersonate { get; set; }

        [DataMember]
        public int SocketPort { get; set; }

        [DataMember]
        public FlowExecutionStateInstruction StartupFormInstruction { get; set; }

        [DataMember]
        public PopUpFolderPage StartupPopUpPage { get; set; }

        [DataMember]
        public bool CanUseInlinePageDesigner { get; set; }

        [DataMember]
        public string[] Initializers { get; set; }

        [DataMember]
        public string InstanceName { get; set; }

        [DataMember]
        public string Slogan { get; set; }

        [DataMember]
        public string BrowserWebPageName { get; set; }

        [DataMember]
        public byte[] Logo { get; set; }

        [DataMember]
        public string ThemeName { get; set; }
    }
}
