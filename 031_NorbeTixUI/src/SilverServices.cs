/*
 * Gathers the services that the client's controls use behind static properties, together with the
 * root user context to pass when calling them. Every getter reads the service's Instance, or the
 * context holder, at the moment of the call. Nothing is cached here, so each read returns whatever
 * those singletons return at that time.
 */
namespace NorbeTix.UI
{
    using TorveNor.Design.Report.Service;
    using TorveNor.Design.Text;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.Assignments;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Services.Image;
    using TorveNor.ServiceLayer.Services.Organization;
    using TorveNor.ServiceLayer.Services.Tagging;
    using TorveNor.ServiceLayer.Services.Translation;
    using TorveNor.ServiceLayer.Utilities;

    /// <summary>
    /// The services that the client's controls call, with the user context they call them under. The
    /// controls run in the platform's process, so each is the platform's own service.
    /// </summary>
    public static class SilverServices
    {
        public static AbstractUserContext Context
        {
            // Fetched again on every read, using the root user context rather than a current-user
            // lookup.
            get { return UserContextHolder.GetRootUserContext(); }
        }

        /// <summary>
        /// Each property names its class in full because the property has the same name as that
        /// class.
        /// </summary>
        public static IAddressService AddressService { get { return TorveNor.ServiceLayer.Services.Organization.AddressService.Instance; } }
        public static IAssignmentService AssignmentService { get { return TorveNor.ServiceLayer.Services.Assignments.AssignmentService.Instance; } }
        public static IClientEventsService ClientEventsService { get { return TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.Instance; } }
        public static ICommonActionService CommonActionService { get { return TorveNor.ServiceLayer.Actions.Common.CommonActionService.Instance; } }
        /// <summary>
        /// Uses the short class name, since this property's name differs from it.
        /// </summary>
        public static IConfigurationStorageService ConfigSerivce { get { return ConfigurationStorageService.Instance; } }
        public static IContactInfoService ContactInfoService { get { return TorveNor.ServiceLayer.Services.Organization.ContactInfoService.Instance; } }
        public static IEmailAddressService EmailAddressService { get { return TorveNor.ServiceLayer.Services.Organization.EmailAddressService.Instance; } }
        public static IFolderService FolderService { get { return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance; } }
        /// <summary>
        /// Unlike the others, typed as the class itself rather than an interface.
        /// </summary>
        public static ImageService ImageService { get { return TorveNor.ServiceLayer.Services.Image.ImageService.Instance; } }
        public static IInstantMessengerService InstantMessengerService { get { return TorveNor.ServiceLayer.Services.Organization.InstantMessengerService.Instance; } }
        public static IOtherContactService OtherContactService { get { return TorveNor.ServiceLayer.Services.Organization.OtherContactService.Instance; } }
        public static IOtherContactTypeService OtherContactTypeService { get { return TorveNor.ServiceLayer.Services.Organization.OtherContactTypeService.Instance; } }
        public static IPhoneService PhoneService { get { return TorveNor.ServiceLayer.Services.Organization.PhoneService.Instance; } }
        /// <summary>
        /// Exposed as ReportingService although the class is ReportService.
        /// </summary>
        public static IReportService ReportingService { get { return TorveNor.Design.Report.Service.ReportService.Instance; } }
        public static IReportViewService ReportViewService { get { return TorveNor.Design.Report.Service.ReportViewService.Instance; } }
        public static ITaggingService TaggingService { get { return TorveNor.ServiceLayer.Services.Tagging.TaggingService.Instance; } }
        public static ITextMergeEditService TextMergeEditService { get { return TorveNor.Design.Text.TextMergeEditService.Instance; } }
        public static ITranslationService TranslationService { get { return TorveNor.ServiceLayer.Services.Translation.TranslationService.Instance; } }
    }
}
