using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Chat;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Excel;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.KnowledgeBase;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.PopularEntities;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Relations;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Page;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Design.Text;
using TorveNor.Utilities.Profiler.Control;
using TorveNor.ServiceLayer.Services.PortalLock;
using TorveNor.ServiceLayer.Services.StyleSheet;
using Decisions.DesignerRepository.Client.Service;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Services.ServiceCatalog;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class ServiceHolder
    {
        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.AccountService</summary>
        public static AccountServiceClient AccountService => new AccountServiceClient();

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.Aliases.EntityAliasServices</summary>
        public static EntityAliasServiceClient AliasService => new EntityAliasServiceClient();

        /// <summary>This is used to access the System.InformationRouting.Services.AssignmentService</summary>
        public static AssignmentServiceClient AssignmentService => new AssignmentServiceClient();

        /// <summary>This is used to access the ChatServices</summary>
        public static ChatServiceClient ChatService => new ChatServiceClient();


        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.ServiceLayerClientEventsService</summary>
        public static ClientEventsServiceClient ClientEventService => new ClientEventsServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.CommentService</summary>
        public static CommentServiceClient CommentService => new CommentServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Actions.CommonActionService</summary>
        public static CommonActionServiceClient CommonActionService => new CommonActionServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService</summary>
        public static ConfigurationStorageServiceClient ConfigurationStorageService => new ConfigurationStorageServiceClient();

       /// <summary>This is used to access the System.InformationRouting.ContextProvider.ContextProviderService</summary>
        public static ContextProviderServiceClient ContextProviderService => new ContextProviderServiceClient();

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.DataStructureService</summary>
        public static DataStructureServiceClient DataStructureService => new DataStructureServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ExternalServiceReferenceService</summary>
        public static ExternalServiceReferenceServiceClient ExternalServiceReferenceService => new ExternalServiceReferenceServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.FileReferenceService</summary>
        public static FileReferenceServiceClient FileReferenceService => new FileReferenceServiceClient();

        /// <summary>This is used to access the System.InformationRouting.Service.Flow.FlowEditService</summary>
        public static FlowEditServiceClient FlowEditService => new FlowEditServiceClient();

        /// <summary>This is used to access the System.InformationRouting.Services.MatrixRuleEditService</summary>
        public static MatrixRuleEditServiceClient MatrixRuleEditService => new MatrixRuleEditServiceClient();

        /// <summary>This is used to access the System.InformationRouting.Services.Flow.FlowExecutionService</summary>
        public static FlowExecutionServiceClient FlowExecutionService => new FlowExecutionServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.FolderService</summary>
        public static FolderServiceClient FolderService => new FolderServiceClient();

        /// <summary>This is used to access the System.InformationRouting.Services.Form.FormService</summary>
        public static FormServiceClient FormService => new FormServiceClient();


        public static ImportExportServiceClient ImportExportService => new ImportExportServiceClient();

        public static KnowledgeBaseServiceClient KnowledgeBaseService => new KnowledgeBaseServiceClient();

        /// <summary>
        /// This is used to access the System.InformationRouting.Services.LockUtilsService
        /// </summary>
        public static PortalLockUtilsServiceClient LockUtilsService => new PortalLockUtilsServiceClient();

        /// <summary>This is used to obtain a service client for the System.InformationRouting.Services.NamedSessionService.</summary>
        public static NamedSessionServiceClient NamedSessionService => new NamedSessionServiceClient();

        /// <summary>
        /// Notification Service Client
        /// </summary>
        public static NotificationServiceClient NotificationService => new NotificationServiceClient();

        /// <summary>
        /// Returns an client to the popular entities service.
        /// </summary>
        public static PopularEntitiesServiceClient PopularEntitiesService => new PopularEntitiesServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.PortalSettings.PortalSettingsService</summary>
        public static PortalSettingsServiceClient PortalSettingsService => new PortalSettingsServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ReportService</summary>
        public static ReportServiceClient ReportService => new ReportServiceClient();

        public static ReportViewServiceClient ReportViewService => new ReportViewServiceClient();

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.RuleEditService</summary>
        public static RuleEditServiceClient RuleEditService => new RuleEditServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ServiceInformationService</summary>
        public static ServiceInformationServiceClient ServiceInformationService => new ServiceInformationServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Theme.ThemeService</summary>
        public static ThemeServiceClient ThemeService => new ThemeServiceClient();
        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Excel.ExcelService</summary>
        public static ExcelServiceClient ExcelService => new ExcelServiceClient();
        
        public static DocumentServiceClient DocumentService => new DocumentServiceClient();
        public static TextMergeEditServiceClient TextMergeEditService => new TextMergeEditServiceClient();
        public static ServiceCatalogServiceClient ServiceCatalogService => new ServiceCatalogServiceClient();
        public static ImageServiceClient ImageService => new ImageServiceClient();

        public static PrintExportServiceClient PrintExportService => new PrintExportServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Groups.GroupService</summary>
        public static GroupServiceClient GroupService => new GroupServiceClient();

  
        public static RelationServiceClient RelationService => new RelationServiceClient();
        public static FormEditServiceClient FormEditService => new FormEditServiceClient();
        public static FormDesignerServiceClient FormDesignerService => new FormDesignerServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.AddressService</summary>
        public static AddressServiceClient AddressService => new AddressServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.PhoneService</summary>
        public static PhoneServiceClient PhoneService => new PhoneServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.EmailAddressService</summary>
        public static EmailAddressServiceClient EmailAddressService => new EmailAddressServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.InstantMessengerService</summary>
        public static InstantMessengerServiceClient InstantMessengerService => new InstantMessengerServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.OtherContactService</summary>
        public static OtherContactServiceClient OtherContactService => new OtherContactServiceClient();
        public static LoggingServiceClient LoggingService => new LoggingServiceClient();
        public static SupportServiceClient SupportService => new SupportServiceClient();
        public static TaggingServiceClient TaggingService => new TaggingServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.ContactInfoService</summary>
        public static ContactInfoServiceClient ContactInfoService => new ContactInfoServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.TextMerge.TextMergeService</summary>
        public static TextMergeServiceClient TextMergeService => new TextMergeServiceClient();

        /// <summary>This is the service used to manage sessions of the profiler.</summary>
        public static ProfileSessionServiceClient ProfileSessionService => new ProfileSessionServiceClient();

        public static PortalLockServiceClient PortalLockService => new PortalLockServiceClient();
        public static ActiveDirectoryServicesClient ActiveDirectoryService => new ActiveDirectoryServicesClient();

        public static RecentPickedEntityServiceClient RecentPickedEntityService => new RecentPickedEntityServiceClient();
        
        
        public static EntityPickerServiceClient EntityPickerService => new EntityPickerServiceClient();
        
        public static CssServiceClient CssService => new CssServiceClient();

        public static AppStoreServiceClient AppStoreService => new AppStoreServiceClient();

        public static ApprovalChainEntityServiceClient ApprovalChainEntityService => new ApprovalChainEntityServiceClient();

        public static UserDefinedControlServiceClient UserDefinedControlService => new UserDefinedControlServiceClient();

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ClientEvents.WaitForEventService</summary>
        public static WaitForEventServiceClient WaitForEventService => new WaitForEventServiceClient();
        
    }
}
