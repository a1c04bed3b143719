/*
 * Removes leftover knowledge-base pieces during the ApplicationBoot phase on the Unmanaged, User
 * and Control hosts. It deletes one designer folder found by its path, unregisters five toolbox
 * elements by their assembly-qualified type names, and deletes one service registration by its
 * key. It also implements IInitializeUpgrade, and the version it returns marks which upgrade
 * source this step applies to.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RalroRel.BootInitializers
{
    public class RemoveKnowledgeBaseElements : IBootInitializable, IInitializeUpgrade
    {
        public Version OnlyRunIfUpgradingFrom => new Version("7.0.0.66863");

        public void Initialize()
        {
            // The folder lookup runs under a new SystemUserContext. A null result means the folder
            // is already gone, and then the delete is skipped.
            Folder folder = FolderService.Instance.GetFolderByPath(new SystemUserContext(), "System/Designers/Catalog/Common/Knowledge Types");
            if (folder != null)
                FolderService.Instance.DeleteFolder(new SystemUserContext(), folder.FolderID, false);

            // Each type name is paired with the ElementType it is unregistered as: one page
            // element here, then four report data sources.
            ConfigurationStorageService.UnRegisterToolboxElement("Silverdark.Components.Page.KnowledgeBase.KnowledgeBasePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ElementType.PageElement);
            ConfigurationStorageService.UnRegisterToolboxElement("TorveNor.Services.Core.ReportService.KnowledgeFilters.FAQDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ElementType.Report);
            ConfigurationStorageService.UnRegisterToolboxElement("TorveNor.Services.Core.ReportService.KnowledgeFilters.ExternalLinkDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ElementType.Report);
            ConfigurationStorageService.UnRegisterToolboxElement("TorveNor.Services.Core.ReportService.KnowledgeFilters.ArticleDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ElementType.Report);
            ConfigurationStorageService.UnRegisterToolboxElement("TorveNor.Services.Core.ReportService.KnowledgeFilters.AlertDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ElementType.Report);

            // Deletes the ServiceRegistration row keyed by this service name, working through the
            // ORM directly rather than through a service call.
            new ORM<ServiceRegistration>().Delete("KnowledgeBaseService");
        }

        public int Ordinal => 600;
        public InitializableHost[] Environments => new[]
        {
            InitializableHost.Unmanaged,
            InitializableHost.User,
            InitializableHost.Control
        };

        public InitializablePhase Phase => InitializablePhase.ApplicationBoot;

        public string Name => "Removing Knowledge Base Elements";
    }
}
