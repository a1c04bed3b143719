using Decisions.SymantecSMP.com.altiris.ASDK.Task;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.1")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class TaskManagementServiceSoapClient : System.ServiceModel.ClientBase<TaskManagementServiceSoap>, TaskManagementServiceSoap {
    
    public enum EndpointConfiguration {
        
        TaskManagementServiceSoap,
        
        TaskManagementServiceSoap12,
    }
    
    public TaskManagementServiceSoapClient(EndpointConfiguration endpointConfiguration) : 
            base(TaskManagementServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), TaskManagementServiceSoapClient.GetEndpointAddress(endpointConfiguration)) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }
    
    public TaskManagementServiceSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
            base(TaskManagementServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }
    
    public TaskManagementServiceSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(TaskManagementServiceSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        this.Endpoint.Name = endpointConfiguration.ToString();
    }
    
    public TaskManagementServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTasks21> TaskManagementServiceSoap.GetTasksAsync(GetTasks2 request) {
        return base.Channel.GetTasksAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetTasks21> GetTasksAsync(System.Guid parentFolderGuid) {
        GetTasks2 inValue = new GetTasks2();
        inValue.parentFolderGuid = parentFolderGuid;
        return ((TaskManagementServiceSoap)(this)).GetTasksAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTasksResponse> TaskManagementServiceSoap.GetTasks1Async(GetTasksRequest request) {
        return base.Channel.GetTasks1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetTasksResponse> GetTasks1Async(string parentFolderGuid) {
        GetTasksRequest inValue = new GetTasksRequest();
        inValue.parentFolderGuid = parentFolderGuid;
        return ((TaskManagementServiceSoap)(this)).GetTasks1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTasksByType21> TaskManagementServiceSoap.GetTasksByTypeAsync(GetTasksByType2 request) {
        return base.Channel.GetTasksByTypeAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetTasksByType21> GetTasksByTypeAsync(System.Guid parentFolderGuid, System.Guid taskTypeGuid) {
        GetTasksByType2 inValue = new GetTasksByType2();
        inValue.parentFolderGuid = parentFolderGuid;
        inValue.taskTypeGuid = taskTypeGuid;
        return ((TaskManagementServiceSoap)(this)).GetTasksByTypeAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTasksByTypeResponse> TaskManagementServiceSoap.GetTasksByType1Async(GetTasksByTypeRequest request) {
        return base.Channel.GetTasksByType1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetTasksByTypeResponse> GetTasksByType1Async(string parentFolderGuid, string taskTypeGuid) {
        GetTasksByTypeRequest inValue = new GetTasksByTypeRequest();
        inValue.parentFolderGuid = parentFolderGuid;
        inValue.taskTypeGuid = taskTypeGuid;
        return ((TaskManagementServiceSoap)(this)).GetTasksByType1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTask21> TaskManagementServiceSoap.GetTaskAsync(GetTask2 request) {
        return base.Channel.GetTaskAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetTask21> GetTaskAsync(System.Guid taskGuid) {
        GetTask2 inValue = new GetTask2();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetTaskAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTaskResponse> TaskManagementServiceSoap.GetTask1Async(GetTaskRequest request) {
        return base.Channel.GetTask1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetTaskResponse> GetTask1Async(string taskGuid) {
        GetTaskRequest inValue = new GetTaskRequest();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetTask1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ExecuteTask21> TaskManagementServiceSoap.ExecuteTaskAsync(ExecuteTask2 request) {
        return base.Channel.ExecuteTaskAsync(request);
    }
    
    public System.Threading.Tasks.Task<ExecuteTask21> ExecuteTaskAsync(System.Guid taskGuid, string executionName, string inputParameters) {
        ExecuteTask2 inValue = new ExecuteTask2();
        inValue.taskGuid = taskGuid;
        inValue.executionName = executionName;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ExecuteTaskAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ExecuteTaskResponse> TaskManagementServiceSoap.ExecuteTask1Async(ExecuteTaskRequest request) {
        return base.Channel.ExecuteTask1Async(request);
    }
    
    public System.Threading.Tasks.Task<ExecuteTaskResponse> ExecuteTask1Async(string taskGuid, string executionName, string inputParameters) {
        ExecuteTaskRequest inValue = new ExecuteTaskRequest();
        inValue.taskGuid = taskGuid;
        inValue.executionName = executionName;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ExecuteTask1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ScheduleTaskShared21> TaskManagementServiceSoap.ScheduleTaskSharedAsync(ScheduleTaskShared2 request) {
        return base.Channel.ScheduleTaskSharedAsync(request);
    }
    
    public System.Threading.Tasks.Task<ScheduleTaskShared21> ScheduleTaskSharedAsync(System.Guid taskGuid, string scheduleName, string description, System.Guid sharedScheduleGuid, string inputParameters) {
        ScheduleTaskShared2 inValue = new ScheduleTaskShared2();
        inValue.taskGuid = taskGuid;
        inValue.scheduleName = scheduleName;
        inValue.description = description;
        inValue.sharedScheduleGuid = sharedScheduleGuid;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ScheduleTaskSharedAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ScheduleTaskSharedResponse> TaskManagementServiceSoap.ScheduleTaskShared1Async(ScheduleTaskSharedRequest request) {
        return base.Channel.ScheduleTaskShared1Async(request);
    }
    
    public System.Threading.Tasks.Task<ScheduleTaskSharedResponse> ScheduleTaskShared1Async(string taskGuid, string scheduleName, string description, string sharedScheduleGuid, string inputParameters) {
        ScheduleTaskSharedRequest inValue = new ScheduleTaskSharedRequest();
        inValue.taskGuid = taskGuid;
        inValue.scheduleName = scheduleName;
        inValue.description = description;
        inValue.sharedScheduleGuid = sharedScheduleGuid;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ScheduleTaskShared1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ScheduleTaskCustom21> TaskManagementServiceSoap.ScheduleTaskCustomAsync(ScheduleTaskCustom2 request) {
        return base.Channel.ScheduleTaskCustomAsync(request);
    }
    
    public System.Threading.Tasks.Task<ScheduleTaskCustom21> ScheduleTaskCustomAsync(System.Guid taskGuid, string scheduleName, string description, string customScheduleXml, string inputParameters) {
        ScheduleTaskCustom2 inValue = new ScheduleTaskCustom2();
        inValue.taskGuid = taskGuid;
        inValue.scheduleName = scheduleName;
        inValue.description = description;
        inValue.customScheduleXml = customScheduleXml;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ScheduleTaskCustomAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<ScheduleTaskCustomResponse> TaskManagementServiceSoap.ScheduleTaskCustom1Async(ScheduleTaskCustomRequest request) {
        return base.Channel.ScheduleTaskCustom1Async(request);
    }
    
    public System.Threading.Tasks.Task<ScheduleTaskCustomResponse> ScheduleTaskCustom1Async(string taskGuid, string scheduleName, string description, string customScheduleXml, string inputParameters) {
        ScheduleTaskCustomRequest inValue = new ScheduleTaskCustomRequest();
        inValue.taskGuid = taskGuid;
        inValue.scheduleName = scheduleName;
        inValue.description = description;
        inValue.customScheduleXml = customScheduleXml;
        inValue.inputParameters = inputParameters;
        return ((TaskManagementServiceSoap)(this)).ScheduleTaskCustom1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetExecutedTaskInstances21> TaskManagementServiceSoap.GetExecutedTaskInstancesAsync(GetExecutedTaskInstances2 request) {
        return base.Channel.GetExecutedTaskInstancesAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetExecutedTaskInstances21> GetExecutedTaskInstancesAsync(System.Guid taskGuid) {
        GetExecutedTaskInstances2 inValue = new GetExecutedTaskInstances2();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetExecutedTaskInstancesAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetExecutedTaskInstancesResponse> TaskManagementServiceSoap.GetExecutedTaskInstances1Async(GetExecutedTaskInstancesRequest request) {
        return base.Channel.GetExecutedTaskInstances1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetExecutedTaskInstancesResponse> GetExecutedTaskInstances1Async(string taskGuid) {
        GetExecutedTaskInstancesRequest inValue = new GetExecutedTaskInstancesRequest();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetExecutedTaskInstances1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTaskStatus21> TaskManagementServiceSoap.GetTaskStatusAsync(GetTaskStatus2 request) {
        return base.Channel.GetTaskStatusAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetTaskStatus21> GetTaskStatusAsync(System.Guid taskGuid) {
        GetTaskStatus2 inValue = new GetTaskStatus2();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetTaskStatusAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTaskStatusResponse> TaskManagementServiceSoap.GetTaskStatus1Async(GetTaskStatusRequest request) {
        return base.Channel.GetTaskStatus1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetTaskStatusResponse> GetTaskStatus1Async(string taskGuid) {
        GetTaskStatusRequest inValue = new GetTaskStatusRequest();
        inValue.taskGuid = taskGuid;
        return ((TaskManagementServiceSoap)(this)).GetTaskStatus1Async(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTaskResourceStatus21> TaskManagementServiceSoap.GetTaskResourceStatusAsync(GetTaskResourceStatus2 request) {
        return base.Channel.GetTaskResourceStatusAsync(request);
    }
    
    public System.Threading.Tasks.Task<GetTaskResourceStatus21> GetTaskResourceStatusAsync(System.Guid taskInstanceGuid, System.Guid resourceGuid) {
        GetTaskResourceStatus2 inValue = new GetTaskResourceStatus2();
        inValue.taskInstanceGuid = taskInstanceGuid;
        inValue.resourceGuid = resourceGuid;
        return ((TaskManagementServiceSoap)(this)).GetTaskResourceStatusAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<GetTaskResourceStatusResponse> TaskManagementServiceSoap.GetTaskResourceStatus1Async(GetTaskResourceStatusRequest request) {
        return base.Channel.GetTaskResourceStatus1Async(request);
    }
    
    public System.Threading.Tasks.Task<GetTaskResourceStatusResponse> GetTaskResourceStatus1Async(string taskInstanceGuid, string resourceGuid) {
        GetTaskResourceStatusRequest inValue = new GetTaskResourceStatusRequest();
        inValue.taskInstanceGuid = taskInstanceGuid;
        inValue.resourceGuid = resourceGuid;
        return ((TaskManagementServiceSoap)(this)).GetTaskResourceStatus1Async(inValue);
    }
    
    public virtual System.Threading.Tasks.Task OpenAsync() {
        return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
    }
    
    public virtual System.Threading.Tasks.Task CloseAsync() {
        return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
    }
    
    private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
        if ((endpointConfiguration == EndpointConfiguration.TaskManagementServiceSoap)) {
            System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
            result.MaxBufferSize = int.MaxValue;
            result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            result.MaxReceivedMessageSize = 2147483647;
            result.AllowCookies = true;
            return result;
        }
        if ((endpointConfiguration == EndpointConfiguration.TaskManagementServiceSoap12)) {
            System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
            System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
            textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
            result.Elements.Add(textBindingElement);
            System.ServiceModel.Channels.HttpTransportBindingElement httpBindingElement = new System.ServiceModel.Channels.HttpTransportBindingElement();
            httpBindingElement.AllowCookies = true;
            httpBindingElement.MaxBufferSize = int.MaxValue;
            httpBindingElement.MaxReceivedMessageSize = 2147483647;
            result.Elements.Add(httpBindingElement);
            return result;
        }
        throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
    }
    
    private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
        if ((endpointConfiguration == EndpointConfiguration.TaskManagementServiceSoap)) {
            return new System.ServiceModel.EndpointAddress("http://smp-server.example/altiris/asdk.task/TaskManagementService.asmx");
        }
        if ((endpointConfiguration == EndpointConfiguration.TaskManagementServiceSoap12)) {
            return new System.ServiceModel.EndpointAddress("http://smp-server.example/altiris/asdk.task/TaskManagementService.asmx");
        }
        throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
    }
}
