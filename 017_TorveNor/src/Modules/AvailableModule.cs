/*
 * Represents one module as a platform entity whose name and description come from settable
 * properties. It offers an install action only when the module is missing from the support data
 * fetched from the server. Initialize registers a fetcher so the platform can resolve entities of
 * this type.
 */
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Modules;
using System;
using System.Linq;

namespace TorveNor.Modules
{
    public class AvailableModule : IPlatformEntity, IInitializable
    {
        /// <summary>
        /// Filled on the first GetEntityActions call and reused on later calls while it is
        /// non-null.
        /// </summary>
        private SupportData supportData;

        public String ModuleName { get; set; }
        public String ModuleDescription {get;set;}

        public string GetEntityShortName()
        {
            return ModuleName;
        }

        public string GetEntityDescription()
        {
            return ModuleDescription;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (supportData == null)
            {
                supportData = SupportService.GetSupportDataFromServer();
            }

            // If it is not installed, allow the user to install it.
            if (!IsInstalled(ModuleName, supportData.Modules))
            {
                return new BaseActionType[]
                {
                    new InstallModuleAction("Install", "Allows you to install this module.", ModuleName)
                    {
                        DisplayType = ActionDisplayType.Primary
                    }
                };
            }

            // An installed module gets an empty array rather than null, so it shows no actions.
            return new BaseActionType[0];
        }

        private bool IsInstalled(String moduleName, SupportModuleData[] currentModules)
        {
           // Uses an exact, case-sensitive name match, so an empty module list means the module
           // counts as not installed.
           return currentModules.FirstOrDefault(x => x.ModuleName == moduleName) != null;
        }      

        private void InstallModule(AbstractUserContext userContext, String entityID)
        {
            ModulesHelper.InstallModule(userContext, entityID, this.ModuleName);
            // The refresh event is sent only after ModulesHelper.InstallModule returns, and it
            // targets the folder id "MODULES FOLDER".
            ClientEventsService.SendEvent(TorveNor.Design.Report.RefreshReportMessage.ReportRefreshEventId, new TorveNor.Design.Report.RefreshReportByFolderMessage() {FolderId = "MODULES FOLDER"});
        }

        public void Initialize()
        {
            // Ties the AvailableModule type to AvailableModuleEntityFetcher in the shared
            // PlatformEntityFetcher instance.
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(AvailableModule), new AvailableModuleEntityFetcher());
        }
    }
}
