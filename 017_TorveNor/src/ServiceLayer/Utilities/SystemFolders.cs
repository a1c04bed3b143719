/*
 * Brings the store to a known baseline at server startup: built-in groups and accounts, a fixed
 * tree of system folders, folder access rights, service registrations for the core module, default
 * cache configurations, a local database connection and a default Excel output template.
 * CheckAndInitialize is the driver. It registers a system initializer user context and calls the
 * enforce steps in an order where later steps rely on entities that earlier steps create, while
 * reporting its stage through StartupProgress. Most enforce steps look entities up by fixed IDs
 * and store only what is missing or differs, so they can run on every start. Persistence goes
 * through one shared DynamicORM and one shared log, and the static folder, framework service and
 * common type tables drive the loops. The remaining public members rebuild folder paths, register
 * common native data types and fetch well-known folders, accounts and groups by ID.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.DataTypes;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.Encryption;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Form;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.OutputTemplate;
using TorveNor.Design.ToolboxFilter;
using TorveNor.Design.WebHooks;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Accounts.SecurityQuestions;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Ping;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Services.StyleSheet;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.Profiler.Control;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading.Tasks;
using TorveNor.ServiceLayer.Containers;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.DesignerRepository.Actions;
using TorveNor.ServiceLayer.Services.DeploymentImage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Email.EmailTemplates;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Location;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Relations;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Utilities.Profiler;
using RenroNix;

namespace TorveNor.ServiceLayer.Utilities
{
	/// <summary>
	/// Creates default folders and associated security rights
	/// </summary>
	public static class SystemFolders
    {
        /// <summary>
        /// Stage of CheckAndInitialize, exposed through StartupProgress. Within one call it moves
        /// forward only: BeforeInitialize until the call starts, Initializing while it runs, and
        /// Initialized once it ends.
        /// </summary>
        public enum StartupProgressData
        {
            BeforeInitialize,
            Initializing,
            Initialized
        }

        /// <summary>
        /// Untyped ORM shared by nearly every method here; callers pass the entity type and ID
        /// explicitly and cast the results back. The Get* accessors declare a local typed
        /// ORM&lt;T&gt; also named orm, which hides this field inside their bodies.
        /// </summary>
        static DynamicORM orm = new DynamicORM();
        static Log log = new Log("Server");

        /// <summary>
        /// Table of built-in folders that EnforceSystemFolders creates or corrects. Judging by how
        /// that method reads each entry, the first argument is the folder ID used as the key and
        /// the second is the parent folder ID, null for a root; then come the display name, the
        /// behavior type's full name, a description and the version the folder was introduced in.
        /// Indentation does not follow the tree, and only the parent argument decides placement:
        /// DATA STRUCTURES FOLDER sits under FLOW MANAGEMENT FOLDER although it is indented under
        /// the system data entries. Parents are listed before their children.
        /// </summary>
        static FolderSetupInfo[] systemFolders = new FolderSetupInfo[]
        {
            new FolderSetupInfo("INBOX_FOLDER_ID", null, "Inbox", typeof(InboxFolderBehavior).FullName, "", "4.1.0.41000"),
            new FolderSetupInfo("SYSTEM FOLDER", null, "System", typeof(SystemFolder).FullName, "", "4.0.0.35000"),
                new FolderSetupInfo("SETTINGS_SYSTEM_FOLDER", "SYSTEM FOLDER", "Settings", typeof(SettingsFolder).FullName, "Contains module settings entities", "4.0.0.35000"),
                    new FolderSetupInfo("SECURITY FOLDER", "SYSTEM FOLDER", "Security", typeof(SecurityFolder).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("ADMINISTRATION FOLDER", "SYSTEM FOLDER", "Administration", typeof(AdministrationFolderBehavior).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("APPLICATIONS FOLDER", "SYSTEM FOLDER", "Applications", typeof(ApplicationsFolderBehavior).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("JOBS AND EVENTS FOLDER", "SYSTEM FOLDER", "Jobs and Events", typeof(JobAndEventFolderBehavior).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("FLOW MANAGEMENT FOLDER", "SYSTEM FOLDER", "Designers", typeof(FlowManagementFolder).FullName, "Contains running flows related entities", "4.0.0.35000"),
                    new FolderSetupInfo("INTEGRATIONS FOLDER", "SYSTEM FOLDER", "Integrations", typeof(PerformanceFolderBehavior).FullName, "Base for performance tools", "4.0.0.35000"),
                        new FolderSetupInfo("COMPONENTS FOLDER", "FLOW MANAGEMENT FOLDER", "Catalog", typeof(ComponentsFolder).FullName, "Store shared components", "4.0.0.35000"),
                        new FolderSetupInfo("DEBUGGER FOLDER", "FLOW MANAGEMENT FOLDER", "Debugger", typeof(DesignerProjectFolder).FullName, "Store debugger pages", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.PERFORMANCE_FOLDER_ID, "ADMINISTRATION FOLDER", "System Tools",
                            typeof(PerformanceFolderBehavior).FullName, "Base for performance tools", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.AUDITING_FOLDER_ID, "ADMINISTRATION FOLDER", "Auditing", typeof(AuditingFolderBehavior).FullName, "Display audited entities", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.ENCRYPTION_FOLDER_ID, "ADMINISTRATION FOLDER", "Encryption", typeof(EncryptionManagementFolderBehavior).FullName, "Display Encryption Key Rotation Information", "6.0.0.35000"),
                        new FolderSetupInfo(Constants.SYSTEM_VALIDATION_FOLDER_ID, Constants.PERFORMANCE_FOLDER_ID, "System Validation",
                            typeof(SystemValidationFolder).FullName, "", "4.1.0.41000"),
                        new FolderSetupInfo("FLOW ASSIGNMENTS FOLDER", "FLOW MANAGEMENT FOLDER", "Assignments", typeof(FlowAssignmentsFolder).FullName, "Contains flow assignments", "4.0.0.35000"),
                        new FolderSetupInfo("FLOW RESTORE POINTS FOLDER", "FLOW MANAGEMENT FOLDER", "Restore Points", typeof(SystemFlowRestorePointsFolderBehavior).FullName, "Contains flow restore points", "4.0.0.35000"),
                        new FolderSetupInfo("EXTERNAL SERVICES", "INTEGRATIONS FOLDER", "External Services", typeof(ExternalServicesFolder).FullName, "Contains generated services clients", "4.0.0.35000"),
                        new FolderSetupInfo("DATABASES FOLDER", "INTEGRATIONS FOLDER", "Databases", typeof(DatabasesFolderBehavior).FullName, "Contains definition databases ", "4.0.0.35000"),
                        new FolderSetupInfo("DATABASE QUERIES FOLDER ID", "INTEGRATIONS FOLDER", "Database Queries", typeof(DatabaseQueriesFolderBehavior).FullName, "Contains recent database queries", "5.1.0.60547"),
                        new FolderSetupInfo("WEBHOOKS FOLDER ID", "INTEGRATIONS FOLDER", "WebHooks", typeof(WebHooksFolderBehavior).FullName, "Contains WebHooks entities", "6.0.0.61980"),
                        new FolderSetupInfo(Constants.TOOLBOX_FOLDER_ID, "FLOW MANAGEMENT FOLDER", "Toolbox Customization", typeof(ToolboxCustomizationFolderBehavior).FullName, "Toolbox Customization", "4.0.0.35000"),
                        new FolderSetupInfo("DECLARED_DEPENDENCY_FOLDER_ID", "FLOW MANAGEMENT FOLDER", "Declared Dependency", typeof(DeclaredModuleResourceDependencyFolder).FullName, "Declared Dependency", "5.0.0.43000"),
                        new FolderSetupInfo(Constants.DESIGNER_ACTIONS_FOLDER_ID, Constants.TOOLBOX_FOLDER_ID, "Designer Extensions", typeof(DesignerActionsFolderBehavior).FullName, "Designer Extensions", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID, "FLOW MANAGEMENT FOLDER", "Lookup Lists And Constants", typeof(FlowConstantsFolderBehavior).FullName, "Contains flows for text merge usage", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.SECURITY_QUESTIONS_FOLDER_ID, "SECURITY FOLDER", "Security Questions", typeof(SecurityQuestionsFolder).FullName, "Contains security questions", "4.0.0.35000"),
                        new FolderSetupInfo("ACCOUNTS FOLDER","SECURITY FOLDER", "Accounts", typeof(AccountsFolder).FullName, "Contains all user accounts", "4.0.0.35000"),
                        new FolderSetupInfo("NAMED_SESSION_FOLDER_ID", "SECURITY FOLDER", "Named Sessions", typeof(NamedSessionFolder).FullName, "Contains named sessions", "4.0.0.35000"),
                        new FolderSetupInfo("GROUPS FOLDER", "SECURITY FOLDER", "Groups", typeof(GroupsFolder).FullName, "Contains all user groups", "4.0.0.35000"),
                        new FolderSetupInfo("RELATIONS FOLDER", "SECURITY FOLDER", "Relations", typeof(RelationsFolder).FullName, "Contains all user relations", "4.0.0.35000"),
                        new FolderSetupInfo("COMMON DATA ELEMENTS FOLDER", "SYSTEM FOLDER", "System Data", typeof(CommonDataElementsFolder).FullName, "Contains common data elements", "5.0.0.48000"),
                            new FolderSetupInfo("CONTACT DETAILS FOLDER", "COMMON DATA ELEMENTS FOLDER", "Contact Details", typeof(ContactDetailsFolderBehavior).FullName, "Contains contact related elements", "4.0.0.35000"),
                            new FolderSetupInfo("ASSIGNMENT PRIORITIES FOLDER", "COMMON DATA ELEMENTS FOLDER", "Assignment Priorities", typeof(AssignmentPrioritiesFolderBehavior).FullName, "Contains all assignment priorities", "4.0.0.35000"),
                                new FolderSetupInfo("CONTACT TYPE PRIORITIES FOLDER", "CONTACT DETAILS FOLDER", "Contact Type Priorities", typeof(ContactPrioritiesFolderBehavior).FullName, "Contains all contact type priorities", "4.0.0.35000"),
                                new FolderSetupInfo("CITY INFO FOLDER", "CONTACT DETAILS FOLDER", "City Info", typeof(CityInfoFolderBehavior).FullName, "Contains all city info", "4.0.0.35000"),
                                new FolderSetupInfo("COUNTY INFO FOLDER", "CONTACT DETAILS FOLDER", "County Info", typeof(CountyInfoFolderBehavior).FullName, "Contains all state info", "4.0.0.35000"),
                                new FolderSetupInfo("STATE INFO FOLDER", "CONTACT DETAILS FOLDER", "State Info", typeof(StateInfoFolderBehavior).FullName, "Contains all state info", "4.0.0.35000"),
                                new FolderSetupInfo("COUNTRY INFO FOLDER", "CONTACT DETAILS FOLDER", "Country Info", typeof(CountryInfoFolderBehavior).FullName, "Contains all country info", "4.0.0.35000"),
                            new FolderSetupInfo("ASSIGNMENT ROLE TYPES FOLDER", "COMMON DATA ELEMENTS FOLDER", "Assignment Roles", typeof(AssignmentRoleTypeFolderBehavior).FullName, "Contains all assignment role types", "4.0.0.35000"),
                            new FolderSetupInfo("DATA STRUCTURES FOLDER", "FLOW MANAGEMENT FOLDER", "Data Structures", typeof(DataStructuresFolder).FullName, "Contains registered data structures", "4.0.0.35000"),
                            new FolderSetupInfo("ENTITY ID GENERATION FOLDER", "COMMON DATA ELEMENTS FOLDER", "ID Generation", typeof(EntityIdsFolderBehavior).FullName, "Generation of entity ids", "4.0.0.35000"),
                            new FolderSetupInfo("OTHER CONTACT TYPE FOLDER", "CONTACT DETAILS FOLDER", "Other Contact Type", typeof(OtherContactTypeFolderBehavior).FullName, "Contains all other contact types", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/CACHE FOLDER", "ADMINISTRATION FOLDER", "Cache", typeof(CacheFolder).FullName, "Contains Cache Definition Entities", "4.0.0.35000"),
                new FolderSetupInfo("USERS HOME FOLDER", null, "Users", typeof(UsersFolder).FullName, "Contains Users's Home Folders", "2.6.0.13000"),
                    new FolderSetupInfo("SERVICE CATALOG FOLDER", "APPLICATIONS FOLDER", "Workflow Catalog", typeof(ServiceCatalogFolderBehavior).FullName, "Contains Service Catalog items", "4.0.0.35000"),
                    new FolderSetupInfo("NOTIFICATIONS FOLDER", "ADMINISTRATION FOLDER", "Notifications", typeof(NotificationsFolderBehavior).FullName, "Notifications Root Folder", "4.0.0.35000"),
                        new FolderSetupInfo("NOTIFICATION TYPE FOLDER", "NOTIFICATIONS FOLDER", "Notification Types", typeof(NotificationTypeFolderBehavior).FullName, "Contains all the notification types", "4.0.0.35000"),
                        new FolderSetupInfo("DEFAULT NOTIFICATION FOLDER", "NOTIFICATIONS FOLDER", "Default Notifications", typeof(DefaultNotificationsFolderBehavior).FullName, "Contains all Default Notifications", "4.0.0.35000"),
                        new FolderSetupInfo("NOTIFICATION FLOWS", "NOTIFICATIONS FOLDER", "Notification Flows", typeof(NotificationFlowFolderBehavior).FullName, "Contains all the Notification Flows", "4.0.0.35000"),
                        new FolderSetupInfo("LOCATIONS_SYSTEM_FOLDER", "COMMON DATA ELEMENTS FOLDER", "Locations", typeof(LocationsFolderBehavior).FullName, "Contains location folders", "4.0.0.35000"),
                        new FolderSetupInfo("SMS CARRIERS FOLDER", "NOTIFICATIONS FOLDER", "SMS Carriers", typeof(SMSCarriersFolderBehavior).FullName, "Contains all the sms carriers", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/IMPORTING", "ADMINISTRATION FOLDER", "Importing", typeof(ImportFolder).FullName, "Contains import elements", "4.0.0.35000"),
                    new FolderSetupInfo("MODULES FOLDER", "ADMINISTRATION FOLDER", "Features", typeof(ModulesFolderBehavior).FullName, "Contains all modules to add and remove additional product features", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.ALL_SERVICES_FOLDER_ID, "MODULES FOLDER", "All Services", typeof(AllServicesFolderBehavior).FullName, "Contains all modules", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/IMPORTING/IMPORTED ENTITIES", "SYSTEM/IMPORTING", "Imported Entities", typeof(ImportedEntitiesFolder).FullName, "Contains imported entities with missing container folder", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/IMPORTING/IMPORT ASSIGNMENTS", "SYSTEM/IMPORTING", "Import Assignments", typeof(ImportAssignmentsFolder).FullName, "Contains assignments to import", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/TRANSLATION", "COMMON DATA ELEMENTS FOLDER", "Languages", typeof(TranslationsFolderBehavior).FullName, "Folder for translations", "4.0.0.35000"),
                        new FolderSetupInfo("SYSTEM/TRANSLATION/MASTERLIST", "SYSTEM/TRANSLATION", "Master Translation List", typeof(MasterTranslationListFolderBehavior).FullName, "Translations text for system", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/HELP", "COMMON DATA ELEMENTS FOLDER","Help", typeof(HelpFolderBehavior).FullName, "Help text for system", "4.0.0.35000"),
                    new FolderSetupInfo("WIZARDS FOLDER", "COMPONENTS FOLDER", "Wizards", typeof(ComponentsFolder).FullName, "Folder for Wizards", "4.0.0.35000"),
                        new FolderSetupInfo("6beb60bf-922c-4cb6-8bb3-c1c9e716e1bf", "WIZARDS FOLDER", "DatabaseDefinitionWizard", typeof(ComponentsFolder).FullName, "Folder for components of DatabaseDefinitionWizard", "4.0.0.35000"),
                            new FolderSetupInfo("4bc65b43-fe6f-499b-b902-047b92bbd230", "6beb60bf-922c-4cb6-8bb3-c1c9e716e1bf", "Connection", typeof(ComponentsFolder).FullName, "Folder for components of DatabaseDefinitionWizard", "4.0.0.35000"),
                        new FolderSetupInfo("1c47c4f5-1228-4369-9dab-167286e6df88", "WIZARDS FOLDER", "CreateUser", typeof(ComponentsFolder).FullName, "Folder for components of CreateUser Wizard", "4.0.0.35000"),
                        new FolderSetupInfo("SHARED IMAGES FOLDER", "FLOW MANAGEMENT FOLDER", "Images", typeof(ImageFolder).FullName, "Folder for shared images", "4.0.0.35000"),
                            new FolderSetupInfo("CUSTOM IMAGES FOLDER", "SHARED IMAGES FOLDER", "Custom Images", typeof(CustomImageFolder).FullName, "Folder for custom shared images", "4.0.0.35000"),
                        new FolderSetupInfo("8E4EB4A2-0AC2-49E1-86A2-C9B666CA26BA", "WIZARDS FOLDER", "Event Wizard", typeof(ComponentsFolder).FullName, "Folder for components of event wizard", "4.0.0.35000"),
                        new FolderSetupInfo("b3b38da3-1723-4bc8-8511-ac03bee1e178", "WIZARDS FOLDER", "InviteUser", typeof(ComponentsFolder).FullName, "Folder for components of invite user wizard", "4.0.0.35000"),
                        new FolderSetupInfo("84a045cc-15f8-41a4-83f8-286f7bb5e394", "WIZARDS FOLDER", "AddWebService", typeof(ComponentsFolder).FullName, "Folder for components of add webservice wizard", "4.0.0.35000"),
                        new FolderSetupInfo("11e88110-7345-497e-8543-31658e51e27a", "WIZARDS FOLDER", "AgentFlowsAndRules", typeof(ComponentsFolder).FullName, "Folder for flows and rules of agent", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/ACTIONSFOLDER", "FLOW MANAGEMENT FOLDER", "Entity Extensions", typeof(ActionsFolderBehaviour).FullName, "Folder for Actions", "4.0.0.35000"),
                        new FolderSetupInfo("SYSTEM/FOLDERBEHAVIORS", "SYSTEM/ACTIONSFOLDER", "Folder Behavior Actions", typeof(FolderBehaviorsFolderBehavior).FullName, "Folder for Folder Behaviors", "4.0.0.35000"),
                        new FolderSetupInfo("SYSTEM/FLOWEXECUTIONEXT", "SYSTEM/ACTIONSFOLDER", "Flow Execution Extension Actions", typeof(FlowExecutionExtensionsFolderBehavior).FullName, "Folder for Flow Execution Extensions", "4.0.0.35000"),
                        new FolderSetupInfo("SYSTEM/ENTITIES", "SYSTEM/ACTIONSFOLDER", "Entity Actions", typeof(EntitiesFolderBehavior).FullName, "Folder for Entities", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.ROOT_NODE_FOLDER_ID, "ADMINISTRATION FOLDER", "Root Nodes", typeof(RootNodesFolderBehaviour).FullName, "Folder to holds the folderIDs to show up in the Root Node", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.PROFILER_FOLDER_ID, Constants.PERFORMANCE_FOLDER_ID, "Profiler", typeof(ProfilerFolderBehavior).FullName, "Profiler Tool", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.REPLAY_FOLDER_ID, Constants.PERFORMANCE_FOLDER_ID, "Automated Testing", typeof(ReplaysFolderBehavior).FullName, "Replay Tool", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.EVENT_VIEWER_ID, Constants.PERFORMANCE_FOLDER_ID, "Event Viewer", typeof(EventViewerFolderBehavior).FullName, "Event Viewer", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.SERVERS_FOLDER_ID, "ADMINISTRATION FOLDER", "Servers", typeof(ServersFolderBehavior).FullName, "Servers", "4.0.0.35000"),
                    new FolderSetupInfo("HELP DOCUMENTATION", "SYSTEM FOLDER", "Documentation", typeof(HelpDocumenationFolderBehavior).FullName, "Help Documentation", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.MESSAGE_HANDLERS_FOLDER_ID, "JOBS AND EVENTS FOLDER", "Message Queue Handlers", typeof(MessageHandlerFolderBehavior).FullName, "Message Handlers", "4.0.0.35000"),
                    new FolderSetupInfo("MESSAGE_QUEUES_FOLDER_ID", "JOBS AND EVENTS FOLDER", "Message Queues", typeof(MessageQueueFolderBehavior).FullName, "Message Queues", "4.1.0.39491"),
                    new FolderSetupInfo(Constants.TOOLBOX_RULES_FOLDER_ID, Constants.TOOLBOX_FOLDER_ID, "Element Rules", typeof(ToolboxFilterFolderBehavior).FullName, "Toolbox Element Rules", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.TOOLBOX_DATA_RULES_FOLDER_ID, Constants.TOOLBOX_FOLDER_ID, "Data Rules", typeof(DataFilterFolderBehavior).FullName, "Toolbox Data Rules", "4.0.0.35000"),
                        new FolderSetupInfo("TOOLBOX_DATA_SAMPLES_FOLDER_ID", Constants.TOOLBOX_FOLDER_ID, "Data Samples", typeof(SamplesFolderBehavior).FullName, "Data Samples", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.FLOW_STEP_BROWSER_ID, Constants.PERFORMANCE_FOLDER_ID, "Flow Management", typeof(FlowStepBrowserFolderBehavior).FullName, "Flow Step Browser", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.REPORT_OUTPUT_TOP_FOLDER_ID, "FLOW MANAGEMENT FOLDER", "Report Output", typeof(SystemFolderBehavior).FullName, "", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.REPORT_OUTPUT_FOLDER_ID, Constants.REPORT_OUTPUT_TOP_FOLDER_ID, "Handlers", typeof(ReportOutputFolderBehavior).FullName, "", "4.0.0.35000"),
                        new FolderSetupInfo("SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE", Constants.REPORT_OUTPUT_TOP_FOLDER_ID, "Templates", typeof(ReportOutputTemplateFolderBehavior).FullName, "Report Output Template Folder", "4.0.0.35000"),
                    new FolderSetupInfo("SYSTEM/DOCUMENT TYPES", "COMMON DATA ELEMENTS FOLDER", "Document Types", typeof(DocumentTypesFolder).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.CSS_FOLDER_ID, "FLOW MANAGEMENT FOLDER", "Css", typeof(CssFolderBehavior).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("PROJECTS_SYSTEM_FOLDER", "FLOW MANAGEMENT FOLDER", "Projects", typeof(ProjectsFolderBehavior).FullName, "Projects", "5.0.0.48000"),
                    new FolderSetupInfo("REPORT_DISTRUBTION_FOLDER", "FLOW MANAGEMENT FOLDER", "Report Distribution", typeof(ReportDistributionFolderBehavior).FullName, "Report Distribution", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.PAGE_PART_DATA_FOLDER_ID, "SETTINGS_SYSTEM_FOLDER", "Page Part Data", typeof(PagePartFolderBehavior).FullName, "Page Part Data", "4.0.0.35000"),
                    new FolderSetupInfo(Constants.MESSAGE_SERVER_FOLDER_ID, "SETTINGS_SYSTEM_FOLDER", "Message Server Setup", typeof(MessageServerConfigurationFolder).FullName, "Page Part Data", "4.0.0.35000"),
                    new FolderSetupInfo("LOGGING_SETTING_FOLDER_ID", "SETTINGS_SYSTEM_FOLDER", "Logging Settings", typeof(LoggingSettingsFolderBehavior).FullName, "Logging Settings", "7.5.0.67973"),
                    new FolderSetupInfo("LOGGING FOLDER", Constants.PERFORMANCE_FOLDER_ID, "Logging", typeof(LoggingFolderBehavior).FullName, "Logging", "7.5.0.67973"),
                    new FolderSetupInfo(Constants.CASES_FOLDER_ID, null, "Cases", typeof(AllCasesFolderBehavior).FullName, "Cases", "4.0.0.35000"),
                        new FolderSetupInfo(Constants.CASE_CONFIGURATION_FOLDER, Constants.CASES_FOLDER_ID, "Case Configurations", typeof(CaseConfigurationFolderBehavior).FullName, "Case Configurations", "4.0.0.37000"),
                    new FolderSetupInfo("METRICS_FOLDER_ID", "COMMON DATA ELEMENTS FOLDER", "Business Metrics", typeof(MetricFolderBehavior).FullName, "Metrics", "4.0.0.37000"),
                    new FolderSetupInfo("EMAIL_TEMPLATES_FOLDER", "FLOW MANAGEMENT FOLDER", "Email Templates", typeof(EmailTemplateFolderBehavior).FullName, "", "4.0.0.35000"),
                    new FolderSetupInfo("DEPLOYMENT IMAGES", "ADMINISTRATION FOLDER", "Deployment Images", typeof(DeploymentImageFolder).FullName, "", "4.1.0.40900"),
                    new FolderSetupInfo("CONTAINERS FOLDER", "ADMINISTRATION FOLDER", "Containers", typeof(ContainersFolderBehavior).FullName, "", "4.1.0.40900"),
                    new FolderSetupInfo("REPOSITORY ACTION FLOWS", "ADMINISTRATION FOLDER", "Repository Action Flows", typeof(RepositoryActionFlowsFolder).FullName, "Repository Action Flows Folder", "4.1.0.41160"),
        };

        /// <summary>
        /// Service types placed ahead of everything else that EnforceCoreServices discovers. That
        /// method keeps only the first registration for each contract interface, so a type listed
        /// here wins over any other type that declares the same contract. Types here are considered
        /// even if they live outside the assembly that method scans.
        /// </summary>
        static Type[] frameworkServices = new Type[]
        {
            typeof(FolderService),
            typeof(AccountService),
            typeof(GroupService),
            typeof(CommonActionService),
            typeof(DataStructureService),
            typeof(DataService),
            typeof(PingService),
            typeof(ContextProviderService),
            typeof(ConfigurationStorageService),
            typeof(PageService),
            typeof(FlowEditService),
            typeof(ClientEventsService),
            typeof(FormService),
            typeof(TorveNor.ServiceLayer.Services.Document.DocumentService),
            typeof(ScheduledJobService),
            typeof(ReportService),
            typeof(TorveNor.ServiceLayer.Services.Location.LocationService)
        };

        /// <summary>
        /// Types that UpdateCommonNativesTypes and CreateCommonNativesTypes register with
        /// DataPairKnownTypes and store as NativeDataType entities. object is handled separately by
        /// both methods and is not in this list.
        /// </summary>
        static Type[] commonTypes = new Type[]
        {
            typeof(string),
            typeof(bool),
            typeof(byte),
            typeof(sbyte),
            typeof(short),
            typeof(ushort),
            typeof(int),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(decimal),
            typeof(double),
            typeof(DateTime),
            typeof(TimeSpan),
            typeof(Guid),
            typeof(char),
            typeof(FileData),
            typeof(FileReference),
            typeof(float)
        };

        /// <summary>
        /// Backing field for StartupProgress. Only CheckAndInitialize writes it.
        /// </summary>
        private static StartupProgressData startupProgress = StartupProgressData.BeforeInitialize;

        /// <summary>
        /// Returns the frameworkServices array itself, not a copy.
        /// </summary>
        public static Type[] FrameworkServices { get { return frameworkServices; } }

        public static StartupProgressData StartupProgress { get { return startupProgress; } }

        /// <summary>
        /// Startup driver. An exception from any step stops the remaining steps and propagates to
        /// the caller. The order is needed for these reasons: the Administrators group must exist
        /// before the system and admin accounts are enforced; groups and the admin account are
        /// created before their folders and moved into them afterwards; the core module folder must
        /// exist before core services are registered; and the Designers group must exist before its
        /// Databases folder right is enforced.
        /// </summary>
        public static void CheckAndInitialize()
        {
            startupProgress = StartupProgressData.Initializing;
            // Registered so that code reached from here gets this context from
            // UserContextHolder.GetCurrent(); the CreateModule call in EnforceCoreModuleFolder is
            // one such place. The matching UnRegister runs in finally.
            AbstractUserContext systemInitializerCtx = new SystemInitializerUserContext();
            UserContextHolder.Register(systemInitializerCtx);
            try
            {
                orm.Exists(typeof(AccountFolderAccessRight), "0", false, false);
                orm.Exists(typeof(GroupFolderAccessRight), "0", false, false);

                log.Debug("enforcing 'All Users' group");
                // Runs first. On a fresh store it adds the accounts that exist at this point to
                // the new group, which does not yet include the system and admin accounts. Its
                // folder placement is corrected further down, once the folders exist.
                Group all = EnforceAllUsersGroup();

                log.Debug("enforcing Administrators group");
                // Must come before EnforceSystemAccount and EnforceAdminAccount, which both fetch
                // this group and throw LoggedException when it is missing.
                Group administrators = EnforceAdminsGroup();

                log.Debug("enforcing SYSTEM account");
                // Also creates the hidden GUEST account, which EnforceDesignersGroup later leaves
                // out of the Designers group.
                EnforceSystemAccount();

                log.Debug("enforcing admin account");
                // Hosted instances get no admin account. adminAccount stays null there, and the
                // move into the Accounts folder below is skipped.
                Account adminAccount = Settings.InstanceSettings.TypeOfInstance != InstanceType.HostedInstance ? EnforceAdminAccount() : null;

                log.Debug("enforcing System Folders");
                // Runs after the groups and admin account have been stored. On a fresh store those
                // entities were saved without a folder, because their enforce methods set
                // EntityFolderID only when the target folder already exists; the blocks below
                // place them.
                EnforceSystemFolders();

                // remove zombie folders
                TryToDeleteFolder(Constants.CUSTOM_ROOT_FOLDER_ID);
                TryToDeleteFolder("INSTANCES FOLDER");
                TryToDeleteFolder("THEMES_SYSTEM_FOLDER");
                TryToDeleteFolder("SYSTEM/KNOWLEDGE BASE"); // we can delete this folder since the knowledge base seems to no longer exist

                // move some entities to the groups and accounts folders
                if (all.EntityFolderID != "GROUPS FOLDER")
                {
                    // Store is given only the entity_folder_id column name, so the write is
                    // limited to the moved folder reference.
                    all.EntityFolderID = "GROUPS FOLDER";
                    log.Debug("moving 'All Users' group to Groups folder");
                    orm.Store(all, false, false, new string[] { "entity_folder_id" });
                }

                if (administrators.EntityFolderID != "GROUPS FOLDER")
                {
                    administrators.EntityFolderID = "GROUPS FOLDER";
                    log.Debug("moving Administrators group to Groups folder");
                    orm.Store(administrators, false, false, new string[] { "entity_folder_id" });
                }

                // adminAccount can be any member of Administrators other than SYSTEM ACCOUNT, not
                // only ADMINISTRATOR ACCOUNT, because EnforceAdminAccount returns the first such
                // member it finds.
                if (adminAccount != null && adminAccount.EntityFolderID != "ACCOUNTS FOLDER")
                {
                    adminAccount.EntityFolderID = "ACCOUNTS FOLDER";
                    log.Debug("moving admin account to Accounts folder");
                    orm.Store(adminAccount, false, false, new string[] { "entity_folder_id" });
                }

                log.Debug("enforcing core module folder");
                // Must run before EnforceCoreServices, which throws if the JaltaTec module
                // folder cannot be found.
                EnforceCoreModuleFolder();

                log.Debug("enforcing core services");
                EnforceCoreServices();

                log.Debug("enforcing default cache configs");
                // The cache configs are placed in SYSTEM/CACHE FOLDER, which EnforceSystemFolders
                // has created by this point.
                EnforceDefaultCacheConfigs();

                log.Debug("enforcing folder permission tables exist");
                log.Debug("enforcing Designers Group");
                // Creates the Designers group if it is missing. The next call throws
                // GroupNotFoundException without it.
                EnforceDesignersGroup();
                // enforce the designers group has Can View rights to the database folder
                EnforceDesignersGroupCanViewDatabasesFolder();
                // enforce the all users group has Can Use rights to the Security folder
                EnforceAllUsersCanUseSecurityConcepts();
                // Grants All Users CanUse and CanView on the Inbox. When that right had to be
                // rebuilt, it also saves the Inbox as a global favorite.
                EnforceAllUsersCanSeeInbox();
                // Needs DATABASES FOLDER, created by EnforceSystemFolders, as the parent of the
                // local connection folder.
                EnforceLocalConnection();
                EnforceDefaultExcelOutputTemplate();
                // One-time rename of the task queues folder. Both tests must match: a different
                // name, or a ModifiedBy other than the placeholder, leaves the folder alone. After
                // the rename is stored the name no longer matches, so later starts skip this
                // block.
                if (orm.Exists(Constants.TASK_QUEUES_FOLDER_ID, false, false))
                {
                    Folder folder = (Folder) orm.Fetch(typeof (Folder), Constants.TASK_QUEUES_FOLDER_ID, false, false);
                    if (folder.EntityName.Equals("Task Queues", StringComparison.OrdinalIgnoreCase)
                        && folder.ModifiedBy.Equals("-----------", StringComparison.OrdinalIgnoreCase) //the system has not modified this yet
                        )
                    {
                        folder.EntityName = "All Assignments";
                        orm.Store(folder);
                    }
                }
            }
            finally
            {
                // UnRegister lets cleanup go ahead even when the context stack no longer has this
                // context on top, so an exception from the body is not replaced by one from here.
                UserContextHolder.UnRegister(systemInitializerCtx);
                // Set in finally, so Initialized is reached even when a step threw. A caller
                // reading StartupProgress therefore cannot tell a completed run from a failed one.
                startupProgress = StartupProgressData.Initialized;
            }
        }


		/// <summary>
		/// Deletes a folder by ID when Exists reports it and Fetch returns it. An exception from
		/// any of the three ORM calls is caught and dropped, so this never stops
		/// CheckAndInitialize.
		/// </summary>
		private static void TryToDeleteFolder(string folderId)
		{
			try
			{
				if (orm.Exists(typeof(Folder), folderId, false, false))
				{
                    Folder nonExistentFolder = (Folder)orm.Fetch(typeof(Folder), folderId, false, false);
					if (nonExistentFolder != null)
					{
						orm.Delete(nonExistentFolder);
					}
				}
			}
			catch
			{
				// we dont really care if we cant delete them or they are not found, we will try again on next restart of server
			}
		}

        /// <summary>
        /// Rebuilds stored path data for the children of SYSTEM FOLDER through two FolderService
        /// calls: the first covers full path and nesting level, the second full path only. Only the
        /// SYSTEM FOLDER branch is passed; other roots in systemFolders, such as USERS HOME FOLDER
        /// and INBOX_FOLDER_ID, are not named here.
        /// </summary>
        public static void UpdateFoldersPath()
        {
            log.Debug("Updating folder's Full path");
            FolderService.RebuildFullPathAndNestingLevelForChildren("SYSTEM FOLDER");
            FolderService.RebuildFullPathForChildren("SYSTEM FOLDER");
        }

        /// <summary>
        /// Each accessor below builds its own typed ORM and returns Fetch's result for a fixed ID
        /// without a null check. A missing entity therefore comes back as whatever Fetch yields for
        /// it.
        /// </summary>
        public static Folder GetSystemFolder()
        {
            ORM<Folder> orm = new ORM<Folder>();
            return orm.Fetch("SYSTEM FOLDER", false, false);
        }

        public static Folder GetGroupsFolder()
        {
            ORM<Folder> orm = new ORM<Folder>();
            return orm.Fetch("GROUPS FOLDER", false, false);
        }

        public static Folder GetAccountsFolder()
        {
            ORM<Folder> orm = new ORM<Folder>();
            return orm.Fetch("ACCOUNTS FOLDER", false, false);
        }

        /// <summary>
        /// Fixed ID ADMINISTRATOR ACCOUNT. This need not be the account EnforceAdminAccount returns
        /// when another non-SYSTEM member of Administrators exists.
        /// </summary>
        internal static Account GetAdministratorAccount()
        {
            ORM<Account> orm = new ORM<Account>();
            return orm.Fetch("ADMINISTRATOR ACCOUNT", false, false);
        }

        /// <summary>
        /// Same fixed ID that EnforceSystemAccount creates and checks.
        /// </summary>
        internal static Account GetSystemAccount()
        {
			ORM<Account> orm = new ORM<Account>();
			return orm.Fetch("SYSTEM ACCOUNT", false, false);
        }

        /// <summary>
        /// Same fixed ID that EnforceAdminsGroup creates and that the account enforcers fetch.
        /// </summary>
        internal static Group GetAdministratorsGroup()
        {
            ORM<Group> orm = new ORM<Group>();
            return orm.Fetch("ADMINISTRATORS GROUP", false, false);
        }

        /// <summary>
        /// Stores a NativeDataType built from the type's namespace and simple name; for int these
        /// are System and Int32. UpdateCommonNativesTypes looks the stored entity up by
        /// type.FullName, which is System.Int32 in that case. There is no existence check here, and
        /// a failing store is rethrown as LoggedException naming the type.
        /// </summary>
        private static void AddCommonNativeType(Type type)
        {
            NativeDataType dt = new NativeDataType();
            dt.DataTypeNameSpace = type.Namespace;
            dt.DataTypeName = type.Name;
            // Every native type goes into DATA STRUCTURES FOLDER, one of the entries in
            // systemFolders.
            dt.EntityFolderID = "DATA STRUCTURES FOLDER";
            log.Debug("registering common type '{0}'", type.FullName);
            try
            {
                orm.Store(dt);
            }
            catch (Exception e)
            {
                throw new LoggedException(string.Format("error registering common type '{0}'", type.FullName));
            }
        }

        /// <summary>
        /// Path for a store that may already hold the common types. Every commonTypes entry is
        /// registered with DataPairKnownTypes on each call, but a NativeDataType is stored only for
        /// types that the NativeDataType entity cache does not return. object is stored first and
        /// on every call, with no cache check.
        /// </summary>
        public static void UpdateCommonNativesTypes()
        {
            // do the object context adding here since we dont want to load the assemblies in the CreateCommon method
            AddCommonNativeType(typeof(object));

            foreach (Type type in commonTypes)
            {
                DataPairKnownTypes.RegisterType(type);

                // Only trying to register if not already in the DB
                if (EntityCache<NativeDataType>.GetCache().GetById(type.FullName) == null)
                {
                    AddCommonNativeType(type);
                }
            }
        }

        /// <summary>
        /// Path for an empty store. Every common type is registered and stored with no existence
        /// check, and object is stored last, whereas UpdateCommonNativesTypes stores it first.
        /// </summary>
        public static void CreateCommonNativesTypes()
        {
            log.Debug("initializing common types");
            foreach (Type type in commonTypes)
            {
                // if we are making it here then we need to create it in the database as well
                DataPairKnownTypes.RegisterType(type);
                AddCommonNativeType(type);
            }

            // do the object context adding here since we dont want to load the assemblies in the CreateCommon method
            AddCommonNativeType(typeof(object));
        }

        
        
        /// <summary>
        /// Set once, inside the lock and before any folder is processed. Only the first caller of
        /// EnforceSystemFolders in the process walks the table; every later or concurrent call
        /// returns at once, even when that first call threw.
        /// </summary>
        private static bool systemFoldersEnforced = false;
        /// <summary>
        /// Guards only the test and set of systemFoldersEnforced, not the folder loop.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Creates or corrects each systemFolders entry whose version test passes, then grants All
        /// Users access to the shared images folder. A folder is stored only when it is missing or
        /// when its name, parent ID or behavior type differs from the table; its other stored
        /// fields are not compared. An exception for any folder is wrapped in LoggedException with
        /// that folder's display name and ends the loop.
        /// </summary>
        internal static void EnforceSystemFolders()
        {
        	lock (lockObject)
        	{
        		if (systemFoldersEnforced)
        		{
        			return;
        		}

        		systemFoldersEnforced = true;
        	}

            foreach (FolderSetupInfo folderInfo in systemFolders)
            {
                // A folder is skipped only when all three hold:
                // ZenriVia.UpgradeFromVersionIsGreaterThan returns true for its
                // IntroducedInVersion, ZenriVia.FULL_VERSION compares greater than that value, and
                // UPGRADE_FROM_CODE_VERSION equals CODE_VERSION. One failing test is enough to
                // bring the folder in. For example, when the two code versions differ, every entry
                // is checked.
                if (!ZenriVia.UpgradeFromVersionIsGreaterThan(folderInfo.IntroducedInVersion)
                    || !(ZenriVia.FULL_VERSION > folderInfo.IntroducedInVersion)
                    || ZenriVia.UPGRADE_FROM_CODE_VERSION != ZenriVia.CODE_VERSION)
                {
                    try
                    {
                        // A null result is handled as a missing folder by the test that follows.
                        Folder folder = (Folder)orm.Fetch(typeof(Folder), folderInfo.FolderID, false, false);
                        if (folder == null || 
                            folder.EntityName != folderInfo.Name 
                            || folder.EntityFolderID != folderInfo.ParentFolderID
                            || folder.FolderBehaviorType != folderInfo.FolderBehaviorType
                            )
                        {
                            if (folder == null)
                            {
                                log.Debug("Creating System Folder '" + folderInfo.FolderID + "'");
                                // A new folder takes its ID, name and parent from the table; its
                                // behavior type is set separately.
                                folder = new Folder(folderInfo.FolderID, folderInfo.Name, folderInfo.ParentFolderID);
                                folder.FolderBehaviorType = folderInfo.FolderBehaviorType;
                            }
                            else
                            {
                                log.Debug("Updating System Folder '" + folderInfo.FolderID + "'");
                                // If the behavior type changes and the current behavior's
                                // CanBeUnset() returns false, a new Folder object with the same ID
                                // is built and stored in place of the fetched one. None of the
                                // fetched object's other property values are carried into that
                                // store. If the behavior can be unset, or only the name or parent
                                // differ, the fetched object is edited in place and keeps its
                                // other values.
                                if (folder.FolderBehaviorType != folderInfo.FolderBehaviorType 
                                    && !folder.GetFolderBehavior().CanBeUnset())
                                {
                                    folder = new Folder(folderInfo.FolderID, folderInfo.Name, folderInfo.ParentFolderID);
                                    folder.FolderBehaviorType = folderInfo.FolderBehaviorType;
                                }
                                else
                                {
                                    folder.EntityName = folderInfo.Name;
                                    folder.FolderBehaviorType = folderInfo.FolderBehaviorType;
                                    folder.EntityFolderID = folderInfo.ParentFolderID;
                                }
                            }
                            orm.Store(folder);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException(folderInfo.Name, e);
                    }
                }
            }
            // Runs after the loop, and only on the first call because of the early return above.
            // It needs SHARED IMAGES FOLDER and the All Users group to exist.
            EnsureAllUsersGroupCanViewSharedImagesFolder();
        }

        /// <summary>
        /// Creates the JaltaTec module folder when it is missing, and throws when creating it
        /// gives back a null ID or a folder that cannot be fetched afterwards. It does nothing when
        /// the folder already exists.
        /// </summary>
        private static void EnforceCoreModuleFolder()
        {
            log.Debug("looking for JaltaTec module folder");
            if(ModuleInstallationService.GetModuleFolder("JaltaTec") == null)
            {
                log.Debug("looking for JaltaTec module folder doesn't exists. Creating imported JaltaTec module");

                ModuleInstallationService install = new ModuleInstallationService();
                // When reached from CheckAndInitialize, UserContextHolder.GetCurrent() returns the
                // SystemInitializerUserContext registered there.
                string coreFolder = install.CreateModule(UserContextHolder.GetCurrent(), "JaltaTec", false);

                if (coreFolder == null)
                    throw new LoggedException("id returned from CreateModule is null");

                // Looked up by the ID that CreateModule returned, not again by module name.
                Folder core = (Folder)orm.Fetch(typeof(Folder), coreFolder, false, false);

                if (core == null)
                    throw new LoggedException("JaltaTec module folder doesn't exists after creating it.");
            }
        }

        /// <summary>
        /// Ensures ADMINISTRATORS GROUP exists and holds a PortalAdministratorModuleRight, then
        /// returns the fetched group. A missing group is created with the name Administrators and
        /// is placed in GROUPS FOLDER only if that folder already exists.
        /// </summary>
        private static Group EnforceAdminsGroup()
        {
            string groupId = "ADMINISTRATORS GROUP";

            if (!orm.Exists(typeof(Group), groupId, false, false))
            {
                log.Debug("Creating Administrators group");
                Group group = new Group();
                group.GroupId = groupId;
                group.EntityDescription = "Administrators group";
                if (orm.Exists(typeof(Folder), "GROUPS FOLDER", false, false))
                    group.EntityFolderID = "GROUPS FOLDER";

                group.EntityName = "Administrators";
                orm.Store(group);
            }
            else
            {
                log.Debug("Administrators group already exists.");
            }

            // Fetched again even right after creation, so the rights check below works on the
            // stored group.
            Group administrators = (Group)orm.Fetch(typeof(Group), groupId, false, false);
            if (administrators == null)
                throw new LoggedException("Administrators group was not found");

            // When the right is missing, Rights is set to a one-element array. Any other module
            // rights in Rights at that point are replaced, not added to. The chained assignment
            // sets all eight Can* flags to true.
            if (administrators.GetGroupRights(typeof(PortalAdministratorModuleRight)) == null)
            {
                log.Debug("Adding PortalAdministratorModuleRight to Administrators group");
                PortalAdministratorModuleRight right1 = new PortalAdministratorModuleRight();

                right1.CanAddGroups =
                    right1.CanAddUsers =
                    right1.CanAssignModuleRights =
                    right1.CanAskForSessions =
                    right1.CanSetPasswords =
                    right1.CanDeleteUsers = right1.CanDeleteGroups = right1.CanManageDefaultPages = true;

                administrators.Rights = new AbstractModuleRights[] { right1 };
                orm.Store(administrators);
            }
            else
            {
                log.Debug("Administrators group have PortalAdministratorModuleRight assigned");
            }
            return administrators;
        }

        /// <summary>
        /// Returns an administrator for CheckAndInitialize to place in ACCOUNTS FOLDER. If
        /// Administrators already has any member other than SYSTEM ACCOUNT, the first such member
        /// in the order GetAccountsForCurrentGroup gives is returned at once and nothing below
        /// runs. Otherwise ADMINISTRATOR ACCOUNT is created, fetched and added to Administrators if
        /// it is not already a member.
        /// </summary>
        private static Account EnforceAdminAccount()
        {
            Group administrators = (Group)orm.Fetch(typeof(Group), "ADMINISTRATORS GROUP", false, false);
            if (administrators == null)
                throw new LoggedException("Administrators does not exist");

            Account[] admins = null;
            // A null or empty member list, or one holding only SYSTEM ACCOUNT, falls through to
            // creation.
            Account[] accountsForCurrentGroup = administrators.GetAccountsForCurrentGroup();
            if (accountsForCurrentGroup != null && accountsForCurrentGroup.Length > 0)
            {
                admins = accountsForCurrentGroup.Where(adminId => adminId.AccountID != "SYSTEM ACCOUNT").ToArray();

                if (admins != null && admins.Length > 0)
                    return admins[0];
            }

            // only create the admin if we have to
            if (admins == null || admins.Length == 0)
            {
                log.Debug("Creating Administrator account");

                Account account = new Account();
                account.AccountID = "ADMINISTRATOR ACCOUNT";

                account.AuthenticationType = UserAuthenticationType.Password;
                account.EmailAddress = Constants.ADMIN_ACCOUNT_DEFAULT_EMAIL;
                account.EntityDescription = "Administrator account";
                if(orm.Exists(typeof(Folder), "ACCOUNTS FOLDER", false, false))
                    account.EntityFolderID = "ACCOUNTS FOLDER";
                account.EntityName = account.EmailAddress;
                account.UserType = AccountType.Person;

                // The initial password is the hard-coded default unless defaultsetting.dat is in
                // the base directory. In that case its text is decrypted with
                // Settings.DecryptedString and the file is deleted straight after reading, so it
                // supplies a password for one creation only.
                string password = "admin";
                string filePath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "defaultsetting.dat");
                if (File.Exists(filePath))
                {
                    password = Settings.DecryptedString(File.ReadAllText(filePath));
                    File.Delete(filePath);
                }

                account.SetPassword(password);

                // Created active, confirmed and never expiring, with Password authentication.
                account.IsActive = true;
                account.IsConfirmed = true;
                account.NeverExpires = true;
                orm.Store(account);
            }

            // This point is reached only after the creation branch above, because an existing
            // non-SYSTEM member has already returned.
            Account admin = (Account)orm.Fetch(typeof(Account), "ADMINISTRATOR ACCOUNT", false, false);
            if (admin == null)
                throw new LoggedException("admin account does not exist");

            bool addAdminGroup = true;
            // A null group list is treated as empty, which leaves addAdminGroup true.
            Group[] groups = admin.GetGroupsForCurrentAccount() ?? new Group[0];
            if (groups != null && groups.Length > 0)
            {
                foreach (Group g in groups)
                {
                    if (g.GroupId == "ADMINISTRATORS GROUP")
                    {
                        addAdminGroup = false;
                        break;
                    }
                }
            }

            if (addAdminGroup)
            {
                // The array passed to SetGroups keeps every current group and appends
                // Administrators.
                var list = new List<Group>(groups);
                list.Add(administrators);
                admin.SetGroups(list.ToArray());
            }
            return admin;
        }

        /// <summary>
        /// Creates ALL USERS GROUP when it is missing and, only at creation, makes every account
        /// that exists at that moment a member. In CheckAndInitialize it runs before
        /// EnforceSystemAccount and EnforceAdminAccount, so accounts created by those are not added
        /// here. An existing group's membership is left unchanged. Returns a fresh fetch of the
        /// group.
        /// </summary>
        private static Group EnforceAllUsersGroup()
        {
            if (!orm.Exists(typeof(Group), "ALL USERS GROUP", false, false))
            {
                log.Debug("Creating 'All Users' group");
                Group group = new Group();
                group.GroupId = "ALL USERS GROUP";
                group.EntityDescription = "All Users group";
                if (orm.Exists(typeof(Folder), "GROUPS FOLDER", false, false))
                    group.EntityFolderID = "GROUPS FOLDER";

                group.EntityName = "All Users";
                orm.Store(group);
                // Runs after Store, so the group exists when members are attached. Fetch with a
                // type and no ID is cast to Account[], the set of all accounts.
                group.SetAccounts((Account[])orm.Fetch(typeof(Account), false, false));
            }
            else
            {
                log.Debug("'All Users' group already exists.");
            }

            return (Group)orm.Fetch(typeof(Group), "ALL USERS GROUP", false, false);
        }

        /// <summary>
        /// Ensures, in order, that SYSTEM ACCOUNT exists as a hidden Machine account in ACCOUNTS
        /// FOLDER with no password set here, that it belongs to Administrators, and that it holds a
        /// PortalAdministratorModuleRight; then ensures the GUEST account exists. Throws
        /// LoggedException when Administrators or the system account cannot be fetched.
        /// </summary>
        private static void EnforceSystemAccount()
        {
            Group administrators = (Group)orm.Fetch(typeof(Group), "ADMINISTRATORS GROUP", false, false);
            if (administrators == null)
                throw new LoggedException("Administrators does not exist");

            // create the account
            if (!orm.Exists(typeof(Account), "SYSTEM ACCOUNT", false, false))
            {
                log.Debug("Creating SYSTEM account");
                Account account = new Account();
                account.AccountID = "SYSTEM ACCOUNT";
                account.EmailAddress = "SYSTEM";
                account.EntityDescription = "System Account";
                // Unlike the groups and the admin account, the folder is set even if ACCOUNTS
                // FOLDER does not exist yet, which is why CheckAndInitialize has no move step for
                // this account.
                account.EntityFolderID = "ACCOUNTS FOLDER";
                account.EntityName = account.EmailAddress;
                account.Hidden = true;
                account.UserType = AccountType.Machine;
                account.AuthenticationType = UserAuthenticationType.Password;
                account.NeverExpires = true;
                orm.Store(account);
            }

            Account sys = (Account)orm.Fetch(typeof(Account), "SYSTEM ACCOUNT", false, false);
            if (sys == null)
                throw new LoggedException("system account does not exist");

            // make sure the account is in the admins group
            Group[] groups = sys.GetGroupsForCurrentAccount() ?? new Group[0];
            // Membership is tested by GroupId. When Administrators is absent, SetGroups gets the
            // existing groups plus Administrators.
            if (groups.FirstOrDefault(g => g.GroupId == "ADMINISTRATORS GROUP") == null)
            {


                var list = new List<Group>(groups);
                list.Add(administrators);
                sys.SetGroups(list.ToArray());
            }

            // Fetched again after SetGroups, and this instance, not sys, is used for the rights
            // check and store below.
            Account system = (Account)orm.Fetch(typeof(Account), "SYSTEM ACCOUNT", false, false);
            if (system == null)
                throw new LoggedException("System account does not exist");

            // insure the account has all the permissions
            if (system.GetUserRights(typeof(PortalAdministratorModuleRight), false) == null)
            {
                log.Debug("adding PortalAdministratorModuleRight to SYSTEM account");
                PortalAdministratorModuleRight right1 = new PortalAdministratorModuleRight();

                right1.CanAddGroups =
                    right1.CanAddUsers =
                    right1.CanAssignModuleRights =
                    right1.CanAskForSessions =
                    right1.CanSetPasswords =
                    right1.CanDeleteUsers = right1.CanDeleteGroups = right1.CanManageDefaultPages = true;

                system.Rights = new AbstractModuleRights[] { right1 };
                orm.Store(system);
            }
            else
            {
                log.Debug("SYSTEM account already has PortalAdministratorModuleRights assigned");
            }

            // Create GUEST account that allows non-authenticated flows to avoid internal exception
            if (!orm.Exists(typeof(Account), Constants.GUEST_ACCOUNT_ID, false, false))
            {
                log.Debug("Creating GUEST account");
                Account account = new Account();
                account.AccountID = Constants.GUEST_ACCOUNT_ID;
                account.EmailAddress = Constants.GUEST_ACCOUNT_EMAIL;
                account.EntityDescription = "Guest Account";
                account.EntityFolderID = "ACCOUNTS FOLDER";
                account.EntityName = account.EmailAddress;
                account.Hidden = true;
                account.UserType = AccountType.Person;
                account.AuthenticationType = UserAuthenticationType.Password;
                account.NeverExpires = true;
                // Given a fixed password, then stored with IsActive and CanUsePortal both false.
                // EnforceDesignersGroup skips this ID when it fills the Designers group.
                account.SetPassword("guest");

                account.IsActive = false;
                account.CanUsePortal = false;
                orm.Store(account);
            }
        }

        /// <summary>
        /// Ensures All Users holds a right with CanUse on SHARED IMAGES FOLDER. The right's ID
        /// comes from MakeFolderAccessRightID(folder, group), giving one right per folder and group
        /// pair, so a rerun finds the same entity. The right is rebuilt only when it is missing or
        /// its GroupValue is null; an existing right is not checked for CanUse.
        /// </summary>
        private static void EnsureAllUsersGroupCanViewSharedImagesFolder()
        {
            AbstractEntity abstractEntity = (AbstractEntity)orm.Fetch(typeof(Group), "ALL USERS GROUP", false, false);
            Group allUsers = abstractEntity as Group;

            string allUsersPermissionId = FolderPermissionHelper.MakeFolderAccessRightID("SHARED IMAGES FOLDER", "ALL USERS GROUP");
            GroupFolderAccessRight right = (GroupFolderAccessRight)orm.Fetch(typeof(GroupFolderAccessRight), allUsersPermissionId, false, false);

            if (right == null || right.GroupValue == null)
            {
                right = new GroupFolderAccessRight();
                right.GroupAccessRightsId = allUsersPermissionId;
                // The ?? covers a group with no name, but the group itself must exist, because
                // allUsers.EntityName is read directly.
                right.EntityName = allUsers.EntityName ?? string.Empty;
                right.GroupValue = allUsers;
                right.EntityFolderID = "SHARED IMAGES FOLDER";
                right.Hidden = true;
                FolderPermissionHelper.SetPermission(right, FolderPermission.CanUse);
                orm.Store(right);
            }
        }

        /// <summary>
        /// Same pattern for Designers on DATABASES FOLDER with CanView, with two differences. A
        /// missing group throws GroupNotFoundException carrying the group ID. A right that exists
        /// but lacks CanView is reused, so its other values stay on the object that is stored. A
        /// store failure is wrapped in LoggedException naming the right's ID.
        /// </summary>
        private static void EnforceDesignersGroupCanViewDatabasesFolder()
        {
            AbstractEntity abstractEntity = (AbstractEntity)orm.Fetch(typeof(Group), "DESIGNERS GROUP", false, false);
            Group designers = abstractEntity as Group;
            if (designers == null)
            {
                throw new GroupNotFoundException("Designers group doesn't exist") { GroupID = "DESIGNERS GROUP" };
            }

            string designerPermissionID = FolderPermissionHelper.MakeFolderAccessRightID("DATABASES FOLDER", "DESIGNERS GROUP");
            GroupFolderAccessRight right = (GroupFolderAccessRight)orm.Fetch(typeof(GroupFolderAccessRight), designerPermissionID, false, false);

            if (right == null || right.GroupValue == null || !right.CanView)
            {
                right = right ?? new GroupFolderAccessRight();
                right.GroupAccessRightsId = designerPermissionID;
                right.EntityName = designers.EntityName ?? string.Empty;
                right.GroupValue = designers;
                right.EntityFolderID = "DATABASES FOLDER";
                right.Hidden = true;
                FolderPermissionHelper.SetPermission(right, FolderPermission.CanView);
                log.Debug("storing GroupFolderAccessRight entity '{0}'", designerPermissionID);
                try
                {
                    orm.Store(right);
                }
                catch (Exception error)
                {
                    throw new LoggedException(string.Format("error storing GroupFolderAccessRight entity '{0}'", designerPermissionID), error);
                }
            }
        }

        /// <summary>
        /// Grants All Users both CanUse and CanView on INBOX_FOLDER_ID. The right is rebuilt as a
        /// new object whenever either flag is missing.
        /// </summary>
        private static void EnforceAllUsersCanSeeInbox()
        {
            AbstractEntity abstractEntity = (AbstractEntity)orm.Fetch(typeof(Group), "ALL USERS GROUP", false, false);
            Group designers = abstractEntity as Group;

            string allUsersCanSeeInboxPermissionID = FolderPermissionHelper.MakeFolderAccessRightID("INBOX_FOLDER_ID", "ALL USERS GROUP");
            GroupFolderAccessRight right = (GroupFolderAccessRight)orm.Fetch(typeof(GroupFolderAccessRight), allUsersCanSeeInboxPermissionID, false, false);

            if (right == null || right.GroupValue == null || !right.CanUse || !right.CanView)
            {
                right = new GroupFolderAccessRight();
                right.GroupAccessRightsId = allUsersCanSeeInboxPermissionID;
                // Unlike the other rights here, the name is the fixed text All Users Permission
                // rather than the group's name.
                right.EntityName = "All Users Permission";
                right.GroupValue = designers;
                right.EntityFolderID = "INBOX_FOLDER_ID";
                right.Hidden = true;
                // The two permissions are combined with | into one flags value for SetPermission.
                FolderPermissionHelper.SetPermission(right, FolderPermission.CanUse | FolderPermission.CanView);
                orm.Store(right);

                // Runs only when the right had to be rebuilt, so the global Inbox favorite is
                // saved on first setup and again whenever the right is found incomplete.
                FavoritesManager.SaveAsGlobalFavorite(FavoriteReferenceType.Folder, "INBOX_FOLDER_ID", "Inbox", null, null, 0, false);
            }
        }

        /// <summary>
        /// Each grant goes through SetCanUsePermission, which leaves a folder and group pair alone
        /// once its right has CanUse.
        /// </summary>
        private static void EnforceAllUsersCanUseSecurityConcepts()
        {
            SetCanUsePermission("ALL USERS GROUP", "SECURITY FOLDER");
            SetCanUsePermission("ALL USERS GROUP", "ASSIGNMENT ROLE TYPES FOLDER");
            SetCanUsePermission("ALL USERS GROUP", "REPORT_DISTRUBTION_FOLDER");
        }

        /// <summary>
        /// Gives groupId CanUse on folderId. The right is rebuilt from a new object when it is
        /// missing, when its GroupValue is null or when CanUse is false, and the new object is
        /// given only CanUse. The group must exist: a null fetch result fails when its EntityName
        /// is read. The ID helper takes the folder first and the group second, the reverse of this
        /// method's parameters.
        /// </summary>
        public static void SetCanUsePermission(string groupId, string folderId)
        {
            AbstractEntity abstractEntity = (AbstractEntity)orm.Fetch(typeof(Group), groupId, false, false);
            Group autoCreateGroup = abstractEntity as Group;

            string allUsersPermissionId = FolderPermissionHelper.MakeFolderAccessRightID(folderId, groupId);
            GroupFolderAccessRight right = (GroupFolderAccessRight)orm.Fetch(typeof(GroupFolderAccessRight), allUsersPermissionId, false, false);

            if (right == null || right.GroupValue == null || !right.CanUse)
            {
                right = new GroupFolderAccessRight();
                right.GroupAccessRightsId = allUsersPermissionId;
                right.EntityName = autoCreateGroup.EntityName ?? string.Empty;
                right.GroupValue = autoCreateGroup;
                right.EntityFolderID = folderId;
                right.Hidden = true;
                FolderPermissionHelper.SetPermission(right, FolderPermission.CanUse);
                orm.Store(right);
            }
        }

        /// <summary>
        /// Creates DESIGNERS GROUP when it is missing, with default folder MY__DESIGNS__FOLDER__ID
        /// and every account except GUEST as a member. In CheckAndInitialize that includes SYSTEM
        /// ACCOUNT and, outside hosted instances, the admin account, since both exist by then. For
        /// an existing group it only fills in an empty DefaultFolderId, saving through the group's
        /// own Store, and leaves membership unchanged. Returns a fresh fetch.
        /// </summary>
        private static Group EnforceDesignersGroup()
        {
            AbstractEntity abstractEntity = (AbstractEntity)orm.Fetch(typeof(Group), "DESIGNERS GROUP", false, false);
            Group designers = abstractEntity as Group;
            if (designers == null)
            {
                log.Debug("Creating '{0}' group", "Designers");
                designers = new Group();
                designers.GroupId = "DESIGNERS GROUP";
                designers.EntityDescription = "Users in this group can manage pages/forms/reports/flows.";
                if (orm.Exists(typeof(Folder), "GROUPS FOLDER", false, false))
                    designers.EntityFolderID = "GROUPS FOLDER";

                designers.EntityName = "Designers";
                // MY__DESIGNS__FOLDER__ID is not one of the systemFolders entries; here it is only
                // stored as the group's DefaultFolderId.
                designers.DefaultFolderId = "MY__DESIGNS__FOLDER__ID";
                orm.Store(designers);

                // add all accounts to the designers group
                var list = new List<Account>();
                foreach (Account acc in (Account[])orm.Fetch(typeof(Account), false, false))
                {
                    if (acc.AccountID != Constants.GUEST_ACCOUNT_ID)
                    {
                        list.Add(acc);
                    }
                }

                // Members are attached after the group is stored, as in EnforceAllUsersGroup.
                designers.SetAccounts(list.ToArray());
            }
            else
            {
                if (string.IsNullOrEmpty(designers.DefaultFolderId))
                {
                    designers.DefaultFolderId = "MY__DESIGNS__FOLDER__ID";
                    designers.Store();
                }
                log.Debug("'{0}' group already exists.", "Designers");
            }

            return (Group)orm.Fetch(typeof(Group), "DESIGNERS GROUP", false, false);
        }

        /// <summary>
        /// Builds ServiceRegistration entries for the core module and stores the ones that are new
        /// or changed. Only concrete classes with a directly declared AutoRegisterServiceAttribute
        /// count. A RestrictServerTypeAttribute, inherited ones included, can exclude a type for
        /// the current instance type.
        /// </summary>
        private static void EnforceCoreServices()
        {
            log.Debug("creating core services list");
            // Same lookup by module name that EnforceCoreModuleFolder uses.
            Folder coreServiceFolder = ModuleInstallationService.GetModuleFolder("JaltaTec");
            if (coreServiceFolder == null)
                throw new LoggedException("JaltaTec folder was not found");

            List<ServiceRegistration> registrations = new List<ServiceRegistration>();
            HashSet<string> registeredServiceInterfaceNames = new HashSet<string>();

            log.Debug("adding core services to list");
            // Discovery scans only the assembly that defines IFolderService. Types from other
            // assemblies are considered only if they appear in frameworkServices.
            Assembly assembly = typeof(IFolderService).Assembly;
            log.Debug("looking services types in '{0}'", assembly);

            var types = ServiceTypeUtility.FindAllServiceTypes(assembly);
            // Candidates are frameworkServices first, then the discovered types, with Except
            // keeping each type once. The order matters for the duplicate check below, where the
            // first registration for a contract interface wins. For example, if FolderService and
            // a discovered type resolve to the same interface, FolderService is added and the
            // other is logged as a warning and skipped.
            foreach (Type type in frameworkServices.Concat(types.Except(frameworkServices)))
            {
                if (type.IsClass && !type.IsAbstract)
                {
                    AutoRegisterServiceAttribute[] attributes = (AutoRegisterServiceAttribute[])type.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);
                    if (attributes.Length > 0)
                    {
                        var restrictInstances = (RestrictServerTypeAttribute[])type.GetCustomAttributes(typeof(RestrictServerTypeAttribute), true);
                        if (restrictInstances.Length > 0)
                        {
                            // Only the first RestrictServerTypeAttribute is read. A null
                            // AllowedInstancesTypes counts as an empty list, so such a type is
                            // skipped on every instance type.
                            if (!(restrictInstances[0].AllowedInstancesTypes ?? new InstanceType[0]).Contains(Settings.InstanceSettings.TypeOfInstance))
                            {
                                log.Debug("skipped service '{0}', not allowed in this type of instance", type);

                                continue;
                            }
                        }
                        log.Debug("found autoregister service type '{0}'", type);
                        // A type with several attributes yields one registration per attribute.
                        // Each takes ServiceName and EntityName from attr.Name and its interface
                        // from attr.GetInterfaceFor(type).
                        foreach (AutoRegisterServiceAttribute attr in attributes)
                        {
                            ServiceRegistration svr = new ServiceRegistration();
                            svr.ServiceName = svr.EntityName = attr.Name;
                            svr.ServiceInterfaceName = attr.GetInterfaceFor(type).FullName;
                            // The duplicate check is by interface full name within this run only.
                            // Registrations already in the store are compared in the second loop.
                            if (registeredServiceInterfaceNames.Contains(svr.ServiceInterfaceName))
                            {
                                log.Warn("service with contract '{0}' has already been added. type '{1}'", svr.ServiceInterfaceName, type);

                                continue;
                            }

                            svr.ServiceImplementationName = type.FullName;
                            svr.StartPolicy = attr.Policy;
                            registrations.Add(svr);
                            registeredServiceInterfaceNames.Add(svr.ServiceInterfaceName);
                            log.Debug("added service with contract type '{0}'", svr.ServiceInterfaceName);
                        }
                    }
                }
            }

            // Second pass: each registration is compared with the stored one fetched by
            // ServiceName. It is stored when none exists or when the interface name,
            // implementation name or folder differs. StartPolicy is not compared, so a changed
            // policy alone is not written.
            foreach (ServiceRegistration svr in registrations)
            {
                // The folder is set here rather than when the registration is built, so the
                // comparison below includes it.
                svr.EntityFolderID = coreServiceFolder.FolderID;
                ServiceRegistration installedService = (ServiceRegistration)orm.Fetch(typeof(ServiceRegistration), svr.ServiceName, false, false);
                if (
                    installedService == null
                    || installedService.ServiceInterfaceName != svr.ServiceInterfaceName
                    || installedService.ServiceImplementationName != svr.ServiceImplementationName
                    || installedService.EntityFolderID != svr.EntityFolderID)
                {
                    // Before storing, the contract type must resolve by full name and pass
                    // ServiceTypeUtility.CheckContractType. Either failure throws LoggedException
                    // out of CheckAndInitialize and leaves the later registrations unstored.
                    Type contractType = TypeUtilities.FindTypeByFullName(svr.ServiceInterfaceName, true);
                    if (contractType == null)
                        throw new LoggedException(string.Format("cannot find service contract type '{0}'", svr.ServiceInterfaceName));

                    log.Debug("verifying service contract type '{0}'", svr.ServiceInterfaceName);
                    try
                    {
                        ServiceTypeUtility.CheckContractType(contractType);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException(string.Format("error verifying service contract type '{0}'", contractType), e);
                    }
                    orm.Store(svr);
                }
                else
                {
                    log.Debug("core service '{0}' is up to date", svr.ServiceInterfaceName);
                }
            }
        }

        /// <summary>
        /// Stores each default cache config whose ConfigurationName is not found for its concrete
        /// type. Existing configs are never updated, so a value edited in DefaultCacheConfigs takes
        /// effect only where that config does not exist yet.
        /// </summary>
        private static void EnforceDefaultCacheConfigs()
        {
            foreach (BaseCache cacheConfig in DefaultCacheConfigs)
            {
                // Existence is checked under the config's own concrete type and ConfigurationName,
                // so each entry is its own key.
                if (!orm.Exists(cacheConfig.GetType(), cacheConfig.ConfigurationName, false, false))
                {
                    log.Debug("Creating cache config '{0}'", cacheConfig.ConfigurationName);
                    orm.Store(cacheConfig);
                }
                else
                {
                    log.Debug("cache config '{0}' already exist", cacheConfig.ConfigurationName);
                }
            }
        }

        /// <summary>
        /// A new array is built on every read. Configs refer to each other by name.
        /// Default.Sessions.Cache is a TimeCacheDefinition with a seven-day SinceLastAccess
        /// interval, checked hourly, over Default.Sessions.DB.Memory.Cache, which pairs the
        /// persistent Default.Sessions.DB.Cache with Default.MemoryCache. Most time and size caches
        /// target Default.MemoryCache, and Default.ORMCache aliases the ORM time cache config
        /// defined further down. Renaming a config means updating every name that points to it.
        /// </summary>
        private static BaseCache[] DefaultCacheConfigs
        {
            get
            {
                return new BaseCache[] {
                    new NoCacheDefinition() { ConfigurationName="Default.NoCache", EntityName="Default.NoCache", EntityFolderID = "SYSTEM/CACHE FOLDER"},
                    new AliasCacheDefinition() { 
                        ConfigurationName="Default.ORMCache", EntityName="Default.ORMCache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        TargetCacheConfigName = Constants.DEFAULT_ORM_TIME_CACHE_CONFIG 
                    },
                    new MemoryCacheDefinition() { ConfigurationName="Default.MemoryCache", EntityName="Default.MemoryCache", EntityFolderID = "SYSTEM/CACHE FOLDER" },
                    new DatabaseCacheDefinition() { 
                        ConfigurationName="Default.Sessions.DB.Cache", EntityName="Default.Sessions.DB.Cache", EntityFolderID = "SYSTEM/CACHE FOLDER", 
                        PostChangesOnAccessed = PostChangesOnAccessedPolicy.OnInterval, PostChangesOnAccessedInterval = TimeSpan.FromMinutes(8)
                    },
                    new PersistentMemoryCacheDefinition() {
                        ConfigurationName="Default.Sessions.DB.Memory.Cache", EntityName="Default.Sessions.DB.Memory.Cache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        PersistentCacheConfigName="Default.Sessions.DB.Cache", MemoryCacheConfigName="Default.MemoryCache", PurgeMemoryOnIntervalSpan = TimeSpan.FromMinutes(9)
                    },
                    new TimeCacheDefinition() {
                        ConfigurationName="Default.Sessions.Cache", EntityName="Default.Sessions.Cache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        CheckOnIntervalSpan = TimeSpan.FromHours(1), Policy = TimeCachePolicy.SinceLastAccess, Interval = TimeSpan.FromDays(7), TargetCacheConfigName = "Default.Sessions.DB.Memory.Cache"
                    },
                    new TimeCacheDefinition() { ConfigurationName="Default.DefaultTimeCache", EntityName="Default.DefaultTimeCache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        Policy = TimeCachePolicy.SinceLastAccess, Interval = new TimeSpan (0, 15, 0), CheckOnIntervalSpan = new TimeSpan (0, 5, 0), TargetCacheConfigName = "Default.MemoryCache" },
                    new TimeCacheDefinition() { ConfigurationName="Default.DefaultShortTimeCache", EntityName="Default.DefaultShortTimeCache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        Policy = TimeCachePolicy.SinceLastAccess, Interval = new TimeSpan (0, 2, 0), CheckOnIntervalSpan = new TimeSpan (0, 1, 0), TargetCacheConfigName = "Default.MemoryCache" },
                    new TimeCacheDefinition() { ConfigurationName=Constants.DEFAULT_ORM_TIME_CACHE_CONFIG, EntityName=Constants.DEFAULT_ORM_TIME_CACHE_CONFIG, EntityFolderID = "SYSTEM/CACHE FOLDER",
                        Policy = TimeCachePolicy.SinceLastAccess, Interval = new TimeSpan (0, 15, 0), CheckOnIntervalSpan = new TimeSpan (0, 15, 0), TargetCacheConfigName = "Default.MemoryCache" },
                    new WeakCacheDefinition() { ConfigurationName=Constants.DEFAULT_WEAK_CACHE_CONFIG, EntityName=Constants.DEFAULT_WEAK_CACHE_CONFIG, EntityFolderID = "SYSTEM/CACHE FOLDER" },
                    new SizeCacheDefinition() { ConfigurationName="Default.SizeCache", EntityName="Default.SizeCache", EntityFolderID = "SYSTEM/CACHE FOLDER",
                        CheckSizeOnPut = true, FreeUpPercenageOnPurge = 50, MaxCount = 1024, Policy = RemovePolicy.Oldest, TargetCacheConfigName="Default.MemoryCache"
                    }
                };
            }
        }

        /// <summary>
        /// Creates the built-in Excel template, the default output of report exports, in the
        /// report output templates folder when it is missing.
        /// </summary>
        private static void EnforceDefaultExcelOutputTemplate()
        {
            // Checks only for the fixed TemplateID. A template already stored under that ID is
            // left unchanged, including its IsDefault flag and folder.
            if (!orm.Exists(typeof(ExcelOutputTemplate), "df0cc03c-a561-11e4-8abf-9cb70d55118e", false, false))
            {
                log.Debug("Creating default Excel output template");
                orm.Store(new ExcelOutputTemplate { TemplateID = "df0cc03c-a561-11e4-8abf-9cb70d55118e", EntityName = "Default Excel Template", EntityFolderID = "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE", IsDefault = true });
            }
        }

        /// <summary>
        /// Searches cached DatabaseData for an entity named LOCAL CONNECTION, not for the folder
        /// ID, so an existing entry with that name under any ID prevents creation. If none is
        /// found, it builds a folder with ID LOCAL_CONNECTION_FOLDER, passing LOCAL CONNECTION and
        /// DATABASES FOLDER to its constructor, and gives it a DatabaseData for the configured
        /// database type. The folder is saved through FolderService with a new SystemUserContext
        /// rather than through the orm field.
        /// </summary>
        private static void EnforceLocalConnection()
        {
            if (ArrayUtilities.IsEmpty(EntityCache<DatabaseData>.GetCache().FindAll(c => c.GetEntity() != null && c.GetEntity().EntityName == "LOCAL CONNECTION")))
            {
                Folder lFolder = new Folder("LOCAL CONNECTION", "DATABASES FOLDER");
                lFolder.FolderID = "LOCAL_CONNECTION_FOLDER";
                lFolder.ExtensionData = new DatabaseData(Settings.GetSettings().DataBaseType, null, null, true, null);
                lFolder.FolderBehaviorType = typeof(DatabaseFolderBehavior).FullName;

                FolderService.Instance.Save(new SystemUserContext(), lFolder);
            }
        }
    }
}
