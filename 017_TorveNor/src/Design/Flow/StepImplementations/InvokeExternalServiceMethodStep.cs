/*
 * Invokes one method of a generated WCF client class by reflection, as a synchronous flow step.
 * The stored class and method names are resolved lazily, loading the client assembly of the
 * external service reference when needed, and the found type and MethodInfo are cached per
 * instance. InputData and OutcomeScenarios are derived from that method's signature. Run builds
 * the argument array from the step data by parameter name, creates a client with the stored
 * binding and credentials, attaches any HTTP headers, invokes the method and returns a single Done
 * result. If resolution fails, the descriptions are empty and Run throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.StepImplementations
{
    /// <summary>
    /// Calls one method of the client generated for a WCF service reference. The client is created
    /// with the stored binding against the listen address. Inputs are the method's non-out
    /// parameters plus one text input per HTTP header variable; "Done" carries the return value as
    /// "Output" and each by-ref parameter under its own name.
    /// </summary>
    [Writable]
    public class InvokeExternalServiceMethodStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource
    {
        private static readonly Log log = new Log("FlowStep");

        [WritableValue]
        private string className;

        [WritableValue]
        private string methodName;

        [WritableValue]
        private ServiceBindingDefinition binding;

        [WritableValue]
        private string listenUri;

        [WritableValue]
        private Credentials defaultCredentials;

        [WritableValue]
        private string agentId;

        [WritableValue]
        private string externalServiceReferenceId;

        [WritableValue]
        private HttpHeaderDefinition[] httpHeaders;

        /// <summary>
        /// Resolved on first use and not stored with the step. A null result is not cached, so a
        /// failed lookup is tried again on the next call.
        /// </summary>
        private Type clientType;
        private MethodInfo methodInfo;

        public InvokeExternalServiceMethodStep() { }

        public InvokeExternalServiceMethodStep(string className, string methodName, ServiceBindingDefinition binding, string listenUri, Credentials defaultCredentials, string agentId, string externalServiceReferenceId, HttpHeaderDefinition[] httpHeaders)
        {
            // Only this constructor checks the names; the parameterless one leaves every field at
            // null.
            if (string.IsNullOrEmpty(className)) throw new ArgumentException("className cannot be null nor empty", "className");
            if (string.IsNullOrEmpty(methodName)) throw new ArgumentException("methodName cannot be null nor empty", "methodName");
            this.className = className;
            this.methodName = methodName;
            this.binding = binding;
            this.listenUri = listenUri;
            this.defaultCredentials = defaultCredentials;
            this.agentId = agentId;
            this.externalServiceReferenceId = externalServiceReferenceId;
            this.httpHeaders = httpHeaders;
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string MethodName
        {
            get { return this.methodName; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string ClassName
        {
            get { return this.className; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string ListenUri
        {
            get { return this.listenUri; }
            set { }
        }

        [PropertyHidden]
        public string ExternalServiceReferenceId
        {
            get { return this.externalServiceReferenceId; }
        }

        /// <summary>
        /// Finds the client class, loading the reference's generated dll when the class is not
        /// loaded yet. Returns null when it cannot be found.
        /// </summary>
        private Type GetClientType()
        {
            if (clientType != null) return clientType;

            string dllPath = null;
            // Without a reference id, or when no reference record is found, dllPath stays null and
            // only the class name goes to the helper.
            if (!string.IsNullOrEmpty(externalServiceReferenceId))
            {
                ExternalServiceReference reference = new ORM<ExternalServiceReference>().Fetch(externalServiceReferenceId);
                if (reference != null) dllPath = reference.GetClientAssemblyPath();
            }

            clientType = ExternalWebServiceHelper.GetClientType(className, dllPath);
            return clientType;
        }

        /// <summary>
        /// The first public method of the client with this name; null when the client or the
        /// method cannot be found.
        /// </summary>
        public MethodInfo GetMethodInfo()
        {
            if (methodInfo != null) return methodInfo;

            Type type;
            // Only LoggedException is turned into null here; other exceptions from the lookup
            // reach the caller, and GetValidationIssues catches those.
            try
            {
                type = GetClientType();
            }
            catch (LoggedException e)
            {
                // A generated dll that is gone counts as a client that cannot be found.
                log.Warn(e.Message);
                return null;
            }
            if (type == null)
            {
                log.Warn("could not find type: {0}", className);
                return null;
            }

            // Matches by name only, including inherited public methods. With overloads, whichever
            // method GetMethods lists first is used; because it is cached, InputData,
            // OutcomeScenarios and Run all agree on it.
            methodInfo = type.GetMethods().FirstOrDefault(m => m.Name == methodName);
            return methodInfo;
        }

        private static DataDescription Describe(Type type, string name)
        {
            // Passes the inner type together with array and nullable flags taken from the declared
            // type; the last flag is always false here.
            return new DataDescription(type.GetInnerType(), name, type.IsArray, type.IsNullable(), false);
        }

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                MethodInfo info = GetMethodInfo();
                if (info != null)
                {
                    // For Call(int a, ref string b, out int c) with one header variable Token, the
                    // inputs are a:int, b:string and Token:string, and c gets no input.
                    foreach (ParameterInfo parameter in info.GetParameters())
                    {
                        // Out parameters take no input; Run passes their default.
                        if (parameter.IsOut) continue;
                        // A ref parameter's type is T&, so its element type T is the one
                        // described.
                        Type type = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                        inputs.Add(Describe(type, parameter.Name));
                    }
                }

                // A null header array is read as empty.
                foreach (HttpHeaderDefinition header in httpHeaders ?? new HttpHeaderDefinition[0])
                {
                    inputs.Add(new DataDescription(typeof(string), header.VariableName));
                }

                return inputs.ToArray();
            }
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                MethodInfo info = GetMethodInfo();
                if (info == null) return new OutcomeScenarioData[0];

                List<DataDescription> outputs = new List<DataDescription>();
                if (info.ReturnType != null && info.ReturnType != typeof(void))
                {
                    outputs.Add(Describe(info.ReturnType, "Output"));
                }
                // Out parameters are by-ref too, so for the Call example Done carries Output when
                // the return type is not void, followed by b and c.
                foreach (ParameterInfo parameter in info.GetParameters())
                {
                    if (parameter.ParameterType.IsByRef)
                    {
                        outputs.Add(Describe(parameter.ParameterType.GetElementType(), parameter.Name));
                    }
                }

                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", outputs.ToArray()) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // An agent id stops the call before any method lookup or client creation.
            if (!string.IsNullOrEmpty(agentId))
            {
                throw new BusinessRuleException("Calling services via the Agent is not supported in this Version");
            }

            MethodInfo method = GetMethodInfo();
            if (method == null)
            {
                throw new LoggedException("could not find method on type [" + className + "] method name: " + methodName);
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                // The default only fills the slot in args; the called method sets the out value.
                if (parameters[i].IsOut)
                {
                    args[i] = type.GetDefaultValue();
                    continue;
                }

                // Values are matched by parameter name; a value of another type is converted.
                object value = data[parameters[i].Name];
                // A null is passed as null, and reflection turns it into a zero value for a value
                // type parameter. A value already of the parameter type is passed as it is.
                // Anything else, for example the text 5 for an int parameter, goes through
                // TypeUtilities.ChangeType.
                args[i] = value == null || type.IsInstanceOfType(value) ? value : TypeUtilities.ChangeType(value, type);
            }

            // Created before the try block, so errors from client creation reach the caller
            // unwrapped.
            object client = CreateClient(GetClientType());

            OperationContextScope scope = null;
            try
            {
                if (httpHeaders != null && httpHeaders.Length > 0)
                {
                    // The scope stays open across the call so the headers reach it.
                    IClientChannel channel = client.GetType().GetProperty("InnerChannel")?.GetValue(client) as IClientChannel;
                    if (channel == null)
                    {
                        throw new LoggedException("Could not set HTTP headers for client");
                    }
                    // The scope makes OperationContext.Current refer to the client's channel, so
                    // the request property set below applies to the outgoing call.
                    scope = new OperationContextScope(channel);

                    HttpRequestMessageProperty request = new HttpRequestMessageProperty();
                    foreach (HttpHeaderDefinition header in httpHeaders)
                    {
                        // A header variable holding a non-string value gives a null header value.
                        request.Headers[header.HeaderName] = data[header.VariableName] as string;
                    }
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = request;
                }

                log.Debug("invoking service client method '{0}'", method.Name);
                // Invoke copies the values the method assigned to ref and out parameters back into
                // args, and the loop below reads them from there.
                object result = method.Invoke(client, args);

                ResultData resultData = new ResultData("Done");
                if (method.ReturnType != typeof(void))
                {
                    resultData.Add("Output", result);
                }
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef)
                    {
                        resultData.Add(parameters[i].Name, args[i]);
                    }
                }

                return resultData;
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown by the client method arrive wrapped in
                // TargetInvocationException. They are logged and rethrown with the first
                // non-reflection exception as the inner exception. Exceptions from header setup
                // are not caught here.
                log.Error(e, string.Format("error calling service client method '{0}'", method.Name));
                throw new LoggedException("Exception invoking method " + method.Name + " on service client " + className, e.GetFirstNonReflectionException());
            }
            finally
            {
                // Disposing restores the operation context that was current before the scope,
                // whether the call completed or failed.
                if (scope != null) scope.Dispose();
            }
        }

        /// <summary>
        /// The client class needs a public constructor taking (Binding, EndpointAddress). With
        /// credentials, a WS HTTP binding is switched to basic transport credentials, and the user
        /// name and password are put on the client for basic HTTP with basic authentication and
        /// for WS HTTP.
        /// </summary>
        private object CreateClient(Type type)
        {
            if (type == null) throw new LoggedException(string.Format("client type not found '{0}'", className));
            if (binding == null) throw new LoggedException(string.Format("no binding is set for service client '{0}'", className));

            Binding bind = binding.GetBinding();
            WSHttpBinding wsHttpBinding = bind as WSHttpBinding;
            // A WS HTTP binding switches to basic transport credentials only when credentials are
            // present; other binding types are left as GetBinding returns them.
            if (wsHttpBinding != null && defaultCredentials != null)
            {
                wsHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            }

            log.Debug("Creating service client '{0}'", className);
            // Activator picks the constructor matching (Binding, EndpointAddress) and throws if
            // the class has none.
            object client = Activator.CreateInstance(type, bind, new EndpointAddress(listenUri));

            // Basic HTTP with UseBasicAuthentication needs credentials and throws below when there
            // are none. WS HTTP sets credentials only when they are present. Any other binding
            // never gets them.
            bool putCredentialsOnTheWire = (binding is BasicHttpServiceBindingDefinition && ((BasicHttpServiceBindingDefinition)binding).UseBasicAuthentication) || (binding is WSHttpServiceBindingDefinition && defaultCredentials != null);
            if (putCredentialsOnTheWire)
            {
                if (defaultCredentials == null)
                {
                    throw new LoggedException("Credentials has not been specified.");
                }

                // The lookup asks for a property named ClientCredentials whose type is
                // ClientCredentials.
                PropertyInfo credentialsProperty = type.GetProperty("ClientCredentials", typeof(ClientCredentials));
                if (credentialsProperty == null)
                {
                    throw new LoggedException("Invalid client, client doesn't contain property 'ClientCredentials'");
                }

                ClientCredentials credentials = (ClientCredentials)credentialsProperty.GetValue(client, null);
                credentials.UserName.UserName = defaultCredentials.UserName;
                credentials.UserName.Password = defaultCredentials.Password;
            }

            return client;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            try
            {
                // Checks only when both names are set, so an unset step reports nothing; a missing
                // method is reported as a breaking issue.
                if (!string.IsNullOrEmpty(methodName) && !string.IsNullOrEmpty(className) && GetMethodInfo() == null)
                {
                    return new[] { new ValidationIssue(this, "could not find method on type [" + className + "] method name: " + methodName) { IsBreakingIssue = true } };
                }
            }
            catch (Exception e)
            {
                // An exception during the lookup becomes an issue carrying its message, without
                // IsBreakingIssue set.
                return new[] { new ValidationIssue(this, e.Message) };
            }

            return new ValidationIssue[0];
        }

        public override string ToString()
        {
            if (this.MethodName != null)
            {
                return "Invoke " + this.MethodName;
            }
            return base.ToString();
        }
    }
}
