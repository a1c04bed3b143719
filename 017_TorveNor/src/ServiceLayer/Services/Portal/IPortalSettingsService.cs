using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// Service contract for defining portal settings service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPortalSettingsService : IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// Get portal setup info
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>user portal setup info</returns>
        [OperationContract]
        [MethodCompressReply]
        UserPortalSetupInfo GetPortalSetupInfo(AbstractUserContext context);

        /// <summary>
        /// Get portal setup information for run flow
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>user portal setup info</returns>
        [OperationContract]
        [MethodCompressReply]
        UserPortalSetupInfo GetPortalSetupInfoForRunFlow(AbstractUserContext context);

        /// <summary>
        /// Get designer settings
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>designer settings</returns>
        [OperationContract]
        [MethodCompressReply]
        DesignerSettings GetDesignerSettings(AbstractUserContext userContext);

        /// <summary>
        /// Set default email address
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="emailAddress">email address</param>
        [OperationContract]
        void SetDefaultEmailAddress(AbstractUserContext context, string emailAddress);
        /// <summary>
        /// Get decisions setting info
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>decisions setting info</returns>
        [OperationContract]
        [MethodCompressReply]
        DecisionsSettingInfo GetDecisionsSettingInfo(AbstractUserContext userContext);

        /// <summary>
        /// Can register users
        /// </summary>
        /// <returns>true or false</returns>
        [OperationContract]
        bool CanRegisterUsers();

        /// <summary>
        /// Get default theme
        /// </summary>
        /// <returns>default theme value</returns>
        [OperationContract]
        string GetDefaultTheme();

        /// <summary>
        /// Show remember me
        /// </summary>
        /// <returns>show remember me value</returns>
        [OperationContract]
        bool ShowRememberMe();

        /// <summary>
        /// Get title
        /// </summary>
        /// <returns>title value</returns>
        [OperationContract]
        string GetTitle();

        /// <summary>
        /// Get time zone list
        /// </summary>
        /// <returns>time zone list</returns>
        [OperationContract]
        string[] GetTimeZoneList();

        /// <summary>
        /// Get all culture
        /// </summary>
        /// <returns>user culture info</returns>
        [OperationContract]
        UserCultureInfo[] GetAllCulture();

        /// <summary>
        /// Get default browser behavior from user or group
        /// </summary>
        /// <param name="userContext">user conetxt</param>
        /// <returns>group browser silverlight behavior</returns>
        [OperationContract]
        GroupBrowserSilverlightBehavior GetDefaultBrowserBehaviorFromUserOrGroup(AbstractUserContext userContext);

        /// <summary>
        /// Get logo image
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>logo image</returns>
        [OperationContract]
        byte[] GetLogoImage(AbstractUserContext userContext);

        /// <summary>
        /// Get basic setup info
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>basic portal setup info</returns>
        [OperationContract]
        BasicPortalSetupInfo GetBasicSetupInfo(AbstractUserContext userContext);

        /// <summary>
        /// Get start up instruction
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>flow execution state instruction</returns>
        [OperationContract]
        FlowExecutionStateInstruction GetStartupInstruction(AbstractUserContext userContext);

        /// <summary>
        /// Get login user UI flow id
        /// </summary>
        [OperationContract]
        string GetLoginUserUIFlowId();
    }

    /// <summary>
    /// Startup form provider
    /// </summary>
    public interface IStartupFormProvider
    {
        /// <summary>
        /// Get startup instruction
        /// </summary>
        /// <param name="context">context</param>
        /// <returns>flow execution state instruction</returns>
        FlowExecutionStateInstruction GetStartupInstruction(AbstractUserContext context);
    }

    /// <summary>
    /// Service for reading validation issues
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IValidationIssueService
    {
        /// <summary>
        /// Get validation issues
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <returns>system validation issue</returns>
        [OperationContract]
        SystemValidationIssue[] GetValidationIssues(AbstractUserContext userContext);
    }

    /// <summary>
    /// Auto lock relogin appearance enum
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum AutoLockReloginAppearance
    {
        /// <summary>
        /// Show user name as label
        /// </summary>
        [Description("Show User Name As Label")]
        [EnumMember]
        ShowUserNameAsLabel,
        /// <summary>
        /// Hide user name
        /// </summary>
        [Description("Hide Username")]
        [EnumMember]
        HideUsername,
        /// <summary>
        /// Retype user name
        /// </summary>
        [Description("Retype Username")]
        [EnumMember]
        RetypeUsername
    }

    /// <summary>
    /// Browser silverlight behavior enum
    /// </summary>
    public enum BrowserSilverlightBehavior
    {
        /// <summary>
        /// Use silverlight
        /// </summary>
        UseSL,
        /// <summary>
        /// Use HTML
        /// </summary>
        UseHTML,
        /// <summary>
        /// Use HTML install silverlight
        /// </summary>
        [Description("Use HTML Install SL (Obsolete)")]
        UseHTMLInstallSL
    }

    /// <summary>
    /// Client log level enum
    /// </summary>
    public enum ClientLogLevel
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Debug
        /// </summary>
        Debug = 1,
        /// <summary>
        /// Info
        /// </summary>
        Info = 2,
        /// <summary>
        /// Warn
        /// </summary>
        Warn = 4,
        /// <summary>
        /// Error
        /// </summary>
        Error = 8,
        /// <summary>
        /// Fatal
        /// </summary>
        Fatal = 16
    }

    /// <summary>
    /// Clustering mode enum
    /// </summary>
    public enum ClusteringMode
    {
        /// <summary>
        /// Active-active
        /// </summary>
        [Description("Active-Active")]
        ActiveActive,
        /// <summary>
        /// Active-passive
        /// </summary>
        [Description("Active-Passive")]
        ActivePassive
    }

    /// <summary>
    /// Date formats enum
    /// </summary>
    public enum DateFormats
    {
        /// <summary>
        /// Default
        /// </summary>
        [Description("Use Culture Format")]
        Default,
        /// <summary>
        /// Short date
        /// </summary>
        [Description("Use Short Date Format")]
        Short,
        /// <summary>
        /// Long date
        /// </summary>
        [Description("Use Long Date Format")]
        Long,
        /// <summary>
        /// Short date with short month name
        /// </summary>
        [Description("Use Short Date With Short Month Format")]
        ShortDateWithShortMonthname,
        /// <summary>
        /// Short date with full month name
        /// </summary>
        [Description("Use Short Date With Full Month Format")]
        ShortDateWithFullMonthname
    }

    /// <summary>
    /// Group browser silverlight behavior enum
    /// </summary>
    public enum GroupBrowserSilverlightBehavior
    {
        /// <summary>
        /// Default
        /// </summary>
        Default,
        /// <summary>
        /// Use HTML
        /// </summary>
        UseHTML,
        /// <summary>
        /// Use silverlight
        /// </summary>
        UseSL,
        /// <summary>
        /// Use HTML install silverlight
        /// </summary>
        [Description("Use HTML Install SL (Obsolete)")]
        UseHTMLInstallSL
    }

    /// <summary>
    /// Instance name visibility enum.
    /// </summary>
    public enum InstanceNameVisibility
    {
        /// <summary>
        /// Multi tenant
        /// </summary>
        [Description("Multi Tenant")]
        MultiTenant,
        /// <summary>
        /// Always
        /// </summary>
        Always,
        /// <summary>
        /// Never
        /// </summary>
        Never
    }

    /// <summary>
    /// License server type enum
    /// </summary>
    public enum LicenseServerType
    {
        /// <summary>
        /// Standard production
        /// </summary>
        StandardProduction,
        /// <summary>
        /// Standard non production
        /// </summary>
        StandardNonProduction,
        /// <summary>
        /// Enterprise production
        /// </summary>
        EnterpriseProduction,
        /// <summary>
        /// Enterprise non production
        /// </summary>
        EnterpriseNonProduction,
        /// <summary>
        /// Repository
        /// </summary>
        Repository,
        /// <summary>
        /// Disaster recovery
        /// </summary>
        DisasterRecovery
    }

    /// <summary>
    /// Main action location in portal enum
    /// </summary>
    public enum MainActionLocation
    {
        /// <summary>
        /// Both
        /// </summary>
        Both,
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right,
        /// <summary>
        /// Off
        /// </summary>
        Off
    }

    /// <summary>
    /// Number format source enum
    /// </summary>
    public enum NumberFormatSource
    {
        /// <summary>
        /// Use culture default
        /// </summary>
        [Description("Use Culture Format")]
        UseCultureDefault,
        /// <summary>
        /// Define
        /// </summary>
        [Description("User Defined")]
        Define
    }

    /// <summary>
    /// Page part border enum
    /// </summary>
    public enum PagePartBorder
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Content
        /// </summary>
        Content,
        /// <summary>
        /// Whole part
        /// </summary>
        WholePart,
        /// <summary>
        /// Whole part and seperator
        /// </summary>
        WholePartAndSeperator
    }

    /// <summary>
    /// Portal side bar defult panel enum
    /// </summary>
    public enum PortalSideBarDefaultPanel
    {
        /// <summary>
        /// Folders
        /// </summary>
        Folders,
        /// <summary>
        /// Workflow catalog
        /// </summary>
        WorkflowCatalog,
        /// <summary>
        /// Recent
        /// </summary>
        Recent
    }

    /// <summary>
    /// Time formats enum
    /// </summary>
    public enum TimeFormats
    {
        /// <summary>
        /// Default
        /// </summary>
        [Description("Use Culture Format")]
        Default,
        /// <summary>
        /// Use 24 hour format
        /// </summary>
        [Description("Use 24-hour Format")]
        Use24HourFormat,
        /// <summary>
        /// Use 12 hour fromat
        /// </summary>
        [Description("Use 12-hour Format")]
        Use12HourFormat
    }

    /// <summary>
    /// Translate string enum
    /// </summary>
    public enum TranslateStrings
    {
        /// <summary>
        /// No
        /// </summary>
        No,
        /// <summary>
        /// Yes
        /// </summary>
        Yes,
        /// <summary>
        /// Test mode
        /// </summary>
        TestMode
    }

    /// <summary>
    /// Two factor authentication type enum
    /// </summary>
    public enum TwoFactorAuthenticationType
    {
        /// <summary>
        /// Numeric
        /// </summary>
        [Description("Numeric Only")]
        Numeric,
        /// <summary>
        /// Alpha numeric
        /// </summary>
        [Description("Alphanumeric")]
        Alphanumeric
    }
    /// <summary>
    /// Web client secruity options enum
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum WebClientSecurityOptions
    {
        /// <summary>
        /// Default
        /// </summary>
        [EnumMember]
        Default,
        /// <summary>
        /// Secure
        /// </summary>
        [EnumMember]
        Secure,
    }
}
