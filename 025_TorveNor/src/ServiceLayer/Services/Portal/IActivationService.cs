/*
 * WCF contract for hosting services by name. HostService asks for a named service and returns a
 * HostStatus. Other operations list hosted and all services, check IsStarted and call Start.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

namespace TorveNor.ServiceLayer.Services.Portal
{

    [ServiceContract]
    public interface IActivationService
    {
        [OperationContract]
        HostStatus HostService(string serviceName);
        [OperationContract]
        string[] GetHostedServices();
        [OperationContract]
        string[] GetAllServices();
        [OperationContract]
        bool IsStarted();
        [OperationContract]
        void Start();
    }

    /// <summary>
    /// Starting is 0 and so the default; InvalidService is last with value 3.
    /// </summary>
    public enum HostStatus
    {
        Starting,
        Started,
        StartingInstance,
        InvalidService
    }

    /// <summary>
    /// Date display choices, each with a Description; Default (0) uses the culture format.
    /// </summary>
    public enum DateFormats
    {
        [System.ComponentModel.Description("Use Culture Format")]
        Default,
        [System.ComponentModel.Description("Use Short Date Format")]
        Short,
        [System.ComponentModel.Description("Use Long Date Format")]
        Long,
        [System.ComponentModel.Description("Use Short Date With Short Month Format")]
        ShortDateWithShortMonthname,
        [System.ComponentModel.Description("Use Short Date With Full Month Format")]
        ShortDateWithFullMonthname
    }

    /// <summary>
    /// Time display choices; Default (0) uses the culture format, otherwise a fixed 24-hour or
    /// 12-hour format.
    /// </summary>
    public enum TimeFormats
    {
        [System.ComponentModel.Description("Use Culture Format")]
        Default,
        [System.ComponentModel.Description("Use 24-hour Format")]
        Use24HourFormat,
        [System.ComponentModel.Description("Use 12-hour Format")]
        Use12HourFormat
    }
}
