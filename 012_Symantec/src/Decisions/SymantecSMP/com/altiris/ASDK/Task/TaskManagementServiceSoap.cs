#pragma warning disable
namespace Decisions.SymantecSMP.com.altiris.ASDK.Task {
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.1")]
    [ServiceContractAttribute(Namespace="http://Altiris.ASDK.Task.com", ConfigurationName="TaskManagementServiceSoap")]
    public interface TaskManagementServiceSoap
    {
    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTasks2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTasks21> GetTasksAsync(GetTasks2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTasks", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTasksResponse> GetTasks1Async(GetTasksRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTasksByType2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTasksByType21> GetTasksByTypeAsync(GetTasksByType2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTasksByType", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTasksByTypeResponse> GetTasksByType1Async(GetTasksByTypeRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTask2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTask21> GetTaskAsync(GetTask2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTask", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTaskResponse> GetTask1Async(GetTaskRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ExecuteTask2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ExecuteTask21> ExecuteTaskAsync(ExecuteTask2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ExecuteTask", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ExecuteTaskResponse> ExecuteTask1Async(ExecuteTaskRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ScheduleTaskShared2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ScheduleTaskShared21> ScheduleTaskSharedAsync(ScheduleTaskShared2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ScheduleTaskShared", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ScheduleTaskSharedResponse> ScheduleTaskShared1Async(ScheduleTaskSharedRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ScheduleTaskCustom2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ScheduleTaskCustom21> ScheduleTaskCustomAsync(ScheduleTaskCustom2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/ScheduleTaskCustom", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<ScheduleTaskCustomResponse> ScheduleTaskCustom1Async(ScheduleTaskCustomRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetExecutedTaskInstances2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetExecutedTaskInstances21> GetExecutedTaskInstancesAsync(GetExecutedTaskInstances2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetExecutedTaskInstances", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetExecutedTaskInstancesResponse> GetExecutedTaskInstances1Async(GetExecutedTaskInstancesRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTaskStatus2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTaskStatus21> GetTaskStatusAsync(GetTaskStatus2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTaskStatus", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTaskStatusResponse> GetTaskStatus1Async(GetTaskStatusRequest request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTaskResourceStatus2", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTaskResourceStatus21> GetTaskResourceStatusAsync(GetTaskResourceStatus2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://Altiris.ASDK.Task.com/GetTaskResourceStatus", ReplyAction="*")]
    [XmlSerializerFormat(SupportFaults=true)]
    System.Threading.Tasks.Task<GetTaskResourceStatusResponse> GetTaskResourceStatus1Async(GetTaskResourceStatusRequest request);
    }

#pragma warning restore
}
