#pragma warning disable
namespace Decisions.SymantecSMP.com.altiris.ASDK.Task {
    using System.ServiceModel;

    // The wrapped request and response messages of TaskManagementServiceSoap (as svcutil makes them
    // from the service description): a request carries the operation's parameters, a response its
    // result element.

    [MessageContractAttribute(WrapperName="GetTasks2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasks2 {

        /// <summary>
        /// Typed as Guid, so the serializer writes the standard Guid text and a malformed id cannot
        /// be built on the client. Left unassigned, it holds Guid.Empty.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid parentFolderGuid;

        /// <summary>
        /// Only a parameterless constructor exists, so a caller creates the message and then
        /// assigns the public fields. Any field it skips keeps its default value: Guid.Empty for
        /// Guid fields, null for strings.
        /// </summary>
        public GetTasks2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasks2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasks21 {

        /// <summary>
        /// Declares no body members, so no content of the GetTasks2Response wrapper is bound to a
        /// field of this class.
        /// </summary>
        public GetTasks21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasks", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksRequest {

        /// <summary>
        /// The same folder id carried as a string. It is sent exactly as assigned, with no check
        /// here that it parses as a Guid, and it is null until set.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string parentFolderGuid;

        public GetTasksRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasksResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksResponse {

        /// <summary>
        /// The string-variant response, which like its Guid twin declares no members.
        /// </summary>
        public GetTasksResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasksByType2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksByType2 {

        /// <summary>
        /// Order 0 puts the folder element first inside the wrapper, ahead of the type element at
        /// Order 1. Renumbering them changes the element sequence on the wire.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid parentFolderGuid;

        /// <summary>
        /// Both fields are Guids, so the compiler cannot catch a folder id and a type id assigned
        /// to each other's field.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public System.Guid taskTypeGuid;

        public GetTasksByType2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasksByType2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksByType21 {

        public GetTasksByType21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasksByType", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksByTypeRequest {

        /// <summary>
        /// String form of the folder id, sent first as in the Guid variant.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string parentFolderGuid;

        /// <summary>
        /// String form of the type id at Order 1, with no format check in this class.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string taskTypeGuid;

        public GetTasksByTypeRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTasksByTypeResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTasksByTypeResponse {

        public GetTasksByTypeResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTask2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTask2 {

        /// <summary>
        /// The single Guid that identifies the task to fetch.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        public GetTask2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTask2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTask21 {

        public GetTask21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTask", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskRequest {

        /// <summary>
        /// String form of the task id, sent as given.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        public GetTaskRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskResponse {

        public GetTaskResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="ExecuteTask2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ExecuteTask2 {

        /// <summary>
        /// Task id first; the execution name and the input parameters follow at Orders 1 and 2.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string executionName;

        /// <summary>
        /// Input parameters travel as a single string element. This class applies no encoding or
        /// structure to them, and any markup in the text is escaped by the XML writer rather than
        /// sent as child elements.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string inputParameters;

        public ExecuteTask2() {
        }
    }

    [MessageContractAttribute(WrapperName="ExecuteTask2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ExecuteTask21 {

        /// <summary>
        /// The only response field in these contracts: the Guid read from the ExecuteTask2Result
        /// element under the ExecuteTask2Response wrapper.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid ExecuteTask2Result;

        public ExecuteTask21() {
        }
    }

    [MessageContractAttribute(WrapperName="ExecuteTask", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ExecuteTaskRequest {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string executionName;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string inputParameters;

        /// <summary>
        /// Same three parameters as ExecuteTask2, but the task id is a string.
        /// </summary>
        public ExecuteTaskRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="ExecuteTaskResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ExecuteTaskResponse {

        /// <summary>
        /// Unlike ExecuteTask21, this string-variant response declares no result member, so no
        /// value comes back through it.
        /// </summary>
        public ExecuteTaskResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskShared2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskShared2 {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string scheduleName;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string description;

        /// <summary>
        /// The shared schedule id sits at Order 3, the slot that the custom variant gives to
        /// customScheduleXml. The two schedule contracts differ only there.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=3)]
        public System.Guid sharedScheduleGuid;

        /// <summary>
        /// Input parameters are always the last element, at Order 4, in both schedule variants.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=4)]
        public string inputParameters;

        public ScheduleTaskShared2() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskShared2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskShared21 {

        public ScheduleTaskShared21() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskShared", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskSharedRequest {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string scheduleName;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string description;

        /// <summary>
        /// String form of the shared schedule id, not checked as a Guid here.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=3)]
        public string sharedScheduleGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=4)]
        public string inputParameters;

        public ScheduleTaskSharedRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskSharedResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskSharedResponse {

        public ScheduleTaskSharedResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskCustom2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskCustom2 {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string scheduleName;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string description;

        /// <summary>
        /// The schedule definition is carried as the text value of one element. The serializer
        /// escapes its angle brackets, so the XML arrives as a string rather than as nested
        /// elements.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=3)]
        public string customScheduleXml;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=4)]
        public string inputParameters;

        public ScheduleTaskCustom2() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskCustom2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskCustom21 {

        public ScheduleTaskCustom21() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskCustom", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskCustomRequest {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string scheduleName;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=2)]
        public string description;

        /// <summary>
        /// Same custom schedule text as in the Guid variant; only the task id type differs.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=3)]
        public string customScheduleXml;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=4)]
        public string inputParameters;

        public ScheduleTaskCustomRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="ScheduleTaskCustomResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class ScheduleTaskCustomResponse {

        public ScheduleTaskCustomResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="GetExecutedTaskInstances2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetExecutedTaskInstances2 {

        /// <summary>
        /// Task id whose executed instances are requested.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        public GetExecutedTaskInstances2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetExecutedTaskInstances2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetExecutedTaskInstances21 {

        public GetExecutedTaskInstances21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetExecutedTaskInstances", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetExecutedTaskInstancesRequest {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        public GetExecutedTaskInstancesRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetExecutedTaskInstancesResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetExecutedTaskInstancesResponse {

        public GetExecutedTaskInstancesResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskStatus2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskStatus2 {

        /// <summary>
        /// Task id whose status is requested.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskGuid;

        public GetTaskStatus2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskStatus2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskStatus21 {

        public GetTaskStatus21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskStatus", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskStatusRequest {

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskGuid;

        public GetTaskStatusRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskStatusResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskStatusResponse {

        public GetTaskStatusResponse() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskResourceStatus2", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskResourceStatus2 {

        /// <summary>
        /// Two Guid ids in a fixed order: the task instance at Order 0, then the resource at Order
        /// 1. Swapping the values still compiles and serializes, so each id must go in the field
        /// that carries its name.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public System.Guid taskInstanceGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public System.Guid resourceGuid;

        public GetTaskResourceStatus2() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskResourceStatus2Response", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskResourceStatus21 {

        public GetTaskResourceStatus21() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskResourceStatus", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskResourceStatusRequest {

        /// <summary>
        /// String forms of the same two ids, in the same order.
        /// </summary>
        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=0)]
        public string taskInstanceGuid;

        [MessageBodyMemberAttribute(Namespace="http://Altiris.ASDK.Task.com", Order=1)]
        public string resourceGuid;

        public GetTaskResourceStatusRequest() {
        }
    }

    [MessageContractAttribute(WrapperName="GetTaskResourceStatusResponse", WrapperNamespace="http://Altiris.ASDK.Task.com", IsWrapped=true)]
    public partial class GetTaskResourceStatusResponse {

        public GetTaskResourceStatusResponse() {
        }
    }

}
#pragma warning restore
