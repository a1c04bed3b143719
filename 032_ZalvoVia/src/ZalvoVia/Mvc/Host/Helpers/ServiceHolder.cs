/*
 * Gives the MVC host every service it uses through one static class, with one read-only property
 * per service. Most properties return the service type's static Instance. Some instead pass a
 * constructor lambda to ServicesHolder.GetService, ActiveDirectoryService calls GetService with no
 * lambda, and ProfileSessionService constructs a new object on each read, so no profiler state
 * carries over between reads. Every property is expression-bodied: nothing is stored in this
 * class, and each read goes back to its source.
 */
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
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Most property names repeat their type names, so each body spells out the full global:: path.
    /// Inside this class an unqualified name such as AccountService binds to the property rather
    /// than to the service type, and global:: makes the lookup start at the root namespace.
    /// </summary>
    public static class ServiceHolder
    {
        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.AccountService</summary>
        public static AccountService AccountService => global::TorveNor.ServiceLayer.Services.Accounts.AccountService.Instance;

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.Aliases.EntityAliasServices</summary>
        public static IEntityAliasService AliasService => global::TorveNor.ServiceLayer.Services.Aliases.EntityAliasService.Instance;

        /// <summary>This is used to access the System.InformationRouting.Services.AssignmentService</summary>
        public static IAssignmentService AssignmentService => global::TorveNor.ServiceLayer.Services.Assignments.AssignmentService.Instance;

        /// <summary>This is used to access the ChatServices</summary>
        public static IChatService ChatService => global::TorveNor.ServiceLayer.Services.Chat.ChatService.Instance;


        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.ServiceLayerClientEventsService</summary>
        public static IClientEventsService ClientEventService => global::TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.CommentService</summary>
        public static ICommentService CommentService => global::TorveNor.ServiceLayer.Services.Comment.CommentService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Actions.CommonActionService</summary>
        public static ICommonActionService CommonActionService => global::TorveNor.ServiceLayer.Actions.Common.CommonActionService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService</summary>
        public static IConfigurationStorageService ConfigurationStorageService => global::TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance;

       /// <summary>This is used to access the System.InformationRouting.ContextProvider.ContextProviderService</summary>
        public static ContextProviderService ContextProviderService => global::TorveNor.Design.Properties.ContextProviderService.Instance;

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.DataStructureService</summary>
        public static DataStructureService DataStructureService => global::TorveNor.Design.DataStructure.DataStructureService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ExternalServiceReferenceService</summary>
        public static ExternalServiceReferenceService ExternalServiceReferenceService => global::TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReferenceService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.FileReferenceService</summary>
        public static IFileReferenceService FileReferenceService => global::TorveNor.ServiceLayer.Services.FileReference.FileReferenceService.Instance;

        /// <summary>This is used to access the System.InformationRouting.Service.Flow.FlowEditService</summary>
        public static IFlowEditService FlowEditService => global::TorveNor.Design.Flow.Service.FlowEditService.Instance;

        /// <summary>This is used to access the System.InformationRouting.Services.MatrixRuleEditService</summary>
        public static IMatrixRuleEditService MatrixRuleEditService => global::TorveNor.Design.Flow.Service.Edit.MatrixRuleEditService.Instance;

        /// <summary>This is used to access the System.InformationRouting.Services.Flow.FlowExecutionService</summary>
        public static IFlowExecutionService FlowExecutionService => global::TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.FolderService</summary>
        public static IFolderService FolderService => global::TorveNor.ServiceLayer.Services.Folder.FolderService.Instance;

        /// <summary>This is used to access the System.InformationRouting.Services.Form.FormService</summary>
        public static IFormService FormService => global::TorveNor.Design.Form.FormService.Instance;


        /// <summary>
        /// Typed as the interface, so callers depend only on IImportExportService members, whatever
        /// concrete type Instance has.
        /// </summary>
        public static IImportExportService ImportExportService => global::TorveNor.ServiceLayer.Services.ImportExport.ImportExportService.Instance;

        /// <summary>
        /// Evaluated on every read, so this class never holds a reference of its own; the caller
        /// gets whatever KnowledgeBaseService.Instance returns at that moment.
        /// </summary>
        public static IKnowledgeBaseService KnowledgeBaseService => global::TorveNor.ServiceLayer.Services.KnowledgeBase.KnowledgeBaseService.Instance;

        /// <summary>
        /// This is used to access the System.InformationRouting.Services.LockUtilsService
        /// </summary>
        public static IPortalLockUtilsService LockUtilsService => ServicesHolder.GetService<IPortalLockUtilsService>(() => new global::TorveNor.ServiceLayer.Services.PortalLock.PortalLockUtilsService());

        /// <summary>This is used to obtain a service client for the System.InformationRouting.Services.NamedSessionService.</summary>
        public static NamedSessionService NamedSessionService => global::TorveNor.ServiceLayer.Utilities.NamedSessionService.Instance;

        /// <summary>
        /// Notification Service Client
        /// </summary>
        public static INotificationService NotificationService => global::TorveNor.ServiceLayer.Services.Notifications.NotificationService.Instance;

        /// <summary>
        /// Returns an client to the popular entities service.
        /// </summary>
        public static IPopularEntitiesService PopularEntitiesService => ServicesHolder.GetService<IPopularEntitiesService>(() => new global::TorveNor.ServiceLayer.Services.PopularEntities.PopularEntitiesService());

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.PortalSettings.PortalSettingsService</summary>
        public static IPortalSettingsService PortalSettingsService => global::TorveNor.ServiceLayer.Services.Portal.PortalSettingsService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ReportService</summary>
        public static IReportService ReportService => global::TorveNor.Design.Report.Service.ReportService.Instance;

        /// <summary>
        /// Comes from the same TorveNor.Design.Report.Service namespace as ReportService, but is a
        /// separate property with its own interface type.
        /// </summary>
        public static IReportViewService ReportViewService => global::TorveNor.Design.Report.Service.ReportViewService.Instance;

        /// <summary>This is used to access the TorveNor.ServiceLayer.Services.RuleEditService</summary>
        public static IRuleEditService RuleEditService => global::TorveNor.Design.Flow.Service.RuleEditService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ServiceInformationService</summary>
        public static IServiceInformationService ServiceInformationService => global::TorveNor.ServiceLayer.Services.ServiceInformation.ServiceInformationService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Theme.ThemeService</summary>
        public static IThemeService ThemeService => global::TorveNor.ServiceLayer.Services.Theme.ThemeService.Instance;
        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Excel.ExcelService</summary>
        public static IExcelService ExcelService => global::TorveNor.ServiceLayer.Services.Excel.ExcelService.Instance;
        
        /// <summary>
        /// Typed as the concrete DocumentService, not an interface. Callers therefore see the
        /// class's full public surface; ImageService and SupportService below are exposed the same
        /// way.
        /// </summary>
        public static DocumentService DocumentService => global::TorveNor.ServiceLayer.Services.Document.DocumentService.Instance;
        /// <summary>
        /// Read from TorveNor.Design.Text, while TextMergeService further down is read from
        /// TorveNor.ServiceLayer; the two are distinct properties with distinct sources.
        /// </summary>
        public static ITextMergeEditService TextMergeEditService => global::TorveNor.Design.Text.TextMergeEditService.Instance;
        /// <summary>
        /// Reads ServiceCatalogService.Instance on each access; nothing here keeps the result
        /// between calls.
        /// </summary>
        public static IServiceCatalogService ServiceCatalogService => global::TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogService.Instance;
        /// <summary>
        /// Concrete-typed like DocumentService, so it returns ImageService itself rather than an
        /// interface.
        /// </summary>
        public static ImageService ImageService => global::TorveNor.ServiceLayer.Services.Image.ImageService.Instance;

        /// <summary>
        /// Does not read a static Instance. It hands ServicesHolder.GetService a lambda that builds
        /// a PrintExportService, and by C# rules the lambda runs only if GetService invokes it.
        /// </summary>
        public static IPrintExportService PrintExportService => ServicesHolder.GetService<IPrintExportService>(() => new global::TorveNor.Design.Page.PrintExportService());

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Groups.GroupService</summary>
        public static IGroupService GroupService => global::TorveNor.ServiceLayer.Services.Groups.GroupService.Instance;

  
        /// <summary>
        /// Uses the plain Instance pattern, with no factory lambda.
        /// </summary>
        public static IRelationService RelationService => global::TorveNor.ServiceLayer.Services.Relations.RelationService.Instance;
        /// <summary>
        /// FormEditService and FormDesignerService both come from TorveNor.Design.Form, the same
        /// namespace as FormService and UserDefinedControlService.
        /// </summary>
        public static IFormEditService FormEditService => global::TorveNor.Design.Form.FormEditService.Instance;
        /// <summary>
        /// Typed as IFormDesignerService, so designer callers see only that interface.
        /// </summary>
        public static IFormDesignerService FormDesignerService => global::TorveNor.Design.Form.FormDesignerService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.AddressService</summary>
        public static IAddressService AddressService => global::TorveNor.ServiceLayer.Services.Organization.AddressService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.PhoneService</summary>
        public static IPhoneService PhoneService => global::TorveNor.ServiceLayer.Services.Organization.PhoneService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.EmailAddressService</summary>
        public static IEmailAddressService EmailAddressService => global::TorveNor.ServiceLayer.Services.Organization.EmailAddressService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.InstantMessengerService</summary>
        public static IInstantMessengerService InstantMessengerService => global::TorveNor.ServiceLayer.Services.Organization.InstantMessengerService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.OtherContactService</summary>
        public static IOtherContactService OtherContactService => global::TorveNor.ServiceLayer.Services.Organization.OtherContactService.Instance;
        /// <summary>
        /// Concrete-typed, like DocumentService and ImageService; it comes from the
        /// TorveNor.ServiceLayer.Services.Support namespace.
        /// </summary>
        public static SupportService SupportService => global::TorveNor.ServiceLayer.Services.Support.SupportService.Instance;
        /// <summary>
        /// Interface-typed and read from TaggingService.Instance on every access.
        /// </summary>
        public static ITaggingService TaggingService => global::TorveNor.ServiceLayer.Services.Tagging.TaggingService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.Organization.ContactInfoService</summary>
        public static IContactInfoService ContactInfoService => global::TorveNor.ServiceLayer.Services.Organization.ContactInfoService.Instance;

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.TextMerge.TextMergeService</summary>
        public static ITextMergeService TextMergeService => global::TorveNor.ServiceLayer.TextMergeService.Instance;

        /// <summary>This is the service used to manage sessions of the profiler.</summary>
        public static ProfileSessionService ProfileSessionService => new ProfileSessionService();

        /// <summary>
        /// Comes from the same PortalLock namespace as LockUtilsService above, but through Instance
        /// instead of ServicesHolder.GetService. The two lock-related services are therefore
        /// obtained in different ways.
        /// </summary>
        public static IPortalLockService PortalLockService => global::TorveNor.ServiceLayer.Services.PortalLock.PortalLockService.Instance;
        /// <summary>
        /// The only GetService call here without a factory lambda, so obtaining
        /// IActiveDirectoryServices depends entirely on what GetService does when given no way to
        /// build one.
        /// </summary>
        public static IActiveDirectoryServices ActiveDirectoryService => ServicesHolder.GetService<IActiveDirectoryServices>();

        /// <summary>
        /// Resolved from TorveNor.ServiceLayer.Services itself rather than from a sub-namespace,
        /// unlike most services in this class.
        /// </summary>
        public static IRecentPickedEntityService RecentPickedEntityService => global::TorveNor.ServiceLayer.Services.RecentPickedEntityService.Instance;
        
        
        /// <summary>
        /// From the same namespace as RecentPickedEntityService, read through its static Instance.
        /// </summary>
        public static IEntityPickerService EntityPickerService => global::TorveNor.ServiceLayer.Services.EntityPickerService.Instance;
        
        /// <summary>
        /// Read from the StyleSheet namespace through CssService.Instance.
        /// </summary>
        public static ICssService CssService => global::TorveNor.ServiceLayer.Services.StyleSheet.CssService.Instance;

        /// <summary>
        /// The only service type taken from Decisions.DesignerRepository.Client.Service. It is
        /// built through a GetService factory lambda rather than read from an Instance.
        /// </summary>
        public static IAppStoreService AppStoreService => ServicesHolder.GetService<IAppStoreService>(() => new global::Decisions.DesignerRepository.Client.Service.AppStoreService());

        /// <summary>
        /// Read from the Approvals namespace through ApprovalChainEntityService.Instance.
        /// </summary>
        public static IApprovalChainEntityService ApprovalChainEntityService => global::TorveNor.ServiceLayer.Services.Approvals.ApprovalChainEntityService.Instance;

        /// <summary>
        /// Built through a GetService factory lambda, like PrintExportService, instead of a static
        /// Instance.
        /// </summary>
        public static IUserDefinedControlService UserDefinedControlService => ServicesHolder.GetService<IUserDefinedControlService>(() => new global::TorveNor.Design.Form.UserDefinedControlService());

        /// <summary>This is used to access the System.InformationRouting.ServiceLayer.Services.ClientEvents.WaitForEventService</summary>
        public static IWaitForEventService WaitForEventService => ServicesHolder.GetService<IWaitForEventService>(() => new global::TorveNor.ServiceLayer.Services.ClientEvents.WaitForEventService());
        
    }
}
