/*
 * Calls a method on an in-process service, located by reflection from a stored contract type full
 * name and method name. GetMethodInfo resolves and caches the MethodInfo, and RequireAuth,
 * InputData and OutcomeScenarios all derive the step's inputs and its single "Done" outcome from
 * that method. Run finds or registers a service instance and stores per-thread credentials from
 * the step data. It then builds arguments in parameter order, with the user context first when
 * required, optionally rejects nulls for non-nullable parameters, and invokes the method.
 * Business-rule and API exceptions, and any exception from a method marked ThrowsException, are
 * rethrown; everything else is wrapped in LoggedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
	public class InvokeInternalServiceMethodStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource, IAddedToFlow
	{
        /// <summary>
        /// Defaults to false, and AddedToFlow turns it on, so only steps placed into a flow check
        /// for nulls unless the setting is changed later.
        /// </summary>
        [WritableValue]
        bool throwErrorIfNullIsNotExpected;

        [PropertyHidden]
        public bool ContainsCanNotBeNullParameter
        {
            get
            {
                // Uses the throwing lookup, so reading this property fails with LoggedException
                // when the contract type or method can't be resolved.
                return InvokeMethodUtility.ContainsCanNotBeNullParameter(GetMethodInfo());
            }
        }
        [PropertyHiddenByValue("ContainsCanNotBeNullParameter", true, false)]
        [PropertyClassification(new string[] { "Settings" }, "Throw Error if Null is Not Expected", 0)]
        public bool ThrowErrorIfNullIsNotExpected
        {
            get { return this.throwErrorIfNullIsNotExpected; }
            set { this.throwErrorIfNullIsNotExpected = value; }
        }

        [EmptyStringRule]
        [ReadonlyEditor]
        [PropertyClassification(1, "Method Name", new string[] { "Flow Step Information" })]
        public string MethodName
        {
            get
            {
                return this.methodName;
            }
            // Ignores the assigned value; in this class only the constructor gives methodName a
            // value.
            set
            {
                // No set on this readonly parameter
            }
        }

        [EmptyStringRule]
        [ReadonlyEditor]
        [PropertyClassification(2, "Service Name", new string[] { "Flow Step Information" })]
        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
            // Ignores the assigned value; in this class only the constructor gives serviceName a
            // value.
            set
            {
                // No set on this readonly parameter
            }
        }

        [WritableValue]
        string contractTypeName;

        [EmptyStringRule]
        [PropertyHidden]
        public string ContractTypeName
        {
            get
            {
                return this.contractTypeName;
            }
        }

        [WritableValue]
        UserContextType context = UserContextType.SessionID;
        /// <summary>
        /// Thread-static, so a value stored by Run is visible only to GetUserContext calls on the
        /// same thread.
        /// </summary>
        [ThreadStatic]
        static string sessionID;

        [WritableValue]
        string userID;
        [WritableValue]
        string password;
        // Thread-static credentials for the run on the current thread, read by GetUserContext.
        [ThreadStatic]
        static string runUserID;
        [ThreadStatic]
        static string runPassword;

        [PropertyClassification(new string[] { "Security Context" }, "Context Type", 0)]
        [PropertyHiddenByValue("RequireAuth", false, true)]
        public UserContextType Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
                OnPropertyChanged("Context");
                // InputData is announced as changed too, because it appends UserID and Password or
                // SessionID entries depending on Context.
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Caches the auth decision after the first successful lookup; it is not recomputed
        /// afterwards.
        /// </summary>
        bool? requireAuth = null;
        [PropertyHidden]
        public bool RequireAuth
        {
            get
            {
                // Checks with the non-throwing lookup first, so an unresolvable contract type or
                // method yields false instead of an exception.
                MethodInfo methodInfo = GetMethodInfo(false);
                if (methodInfo == null)
                {
                    return false;
                }

                if (requireAuth == null)
                {
                    ParameterInfo[] firstPI = GetMethodInfo().GetParameters();
                    // Auth is required only when the first parameter is declared exactly as
                    // AbstractUserContext. For example, Get(AbstractUserContext ctx, int id) gives
                    // true, while Get(int id) gives false.
                    requireAuth = firstPI.Length > 0 && firstPI[0].ParameterType == typeof(AbstractUserContext);
                }

                return (bool)requireAuth;
            }
        }

        /// <summary>
        /// Once set, this cache is returned on every later call, so the names read by the lookup
        /// are used only until a method has been found.
        /// </summary>
        MethodInfo methodInfo = null;
        MethodInfo GetMethodInfo(bool throwExceptionOnNotFound = true)
        {
            if (this.methodInfo != null)
            {
                return this.methodInfo;
            }

            Type ct = TypeUtilities.FindTypeByFullName(contractTypeName, false);
            if (ct == null)
            {
                if (throwExceptionOnNotFound)
                {
                    throw new LoggedException("could not find type: " + contractTypeName);
                }

                return null;
            }

            // Searches breadth-first: the contract type's public methods first, then its
            // interfaces, then theirs. The search stops at the first type that has a public method
            // with a matching name, and with overloads the first one GetMethods returns is the one
            // chosen.
            Queue<Type> typesToExam = new Queue<Type>();
            typesToExam.Enqueue(ct);
            while (typesToExam.Count > 0 && methodInfo == null)
            {
                Type type = typesToExam.Dequeue();
                methodInfo = type.GetMethods().FirstOrDefault(method => method.Name == methodName);

                if (methodInfo == null)
                {
                    Array.ForEach(type.GetInterfaces(), typesToExam.Enqueue);
                }
            }

            // With throwExceptionOnNotFound false the result is null and the cache stays empty, so
            // the next call searches again.
            if (methodInfo == null)
            {
                if (throwExceptionOnNotFound)
                {
                    throw new LoggedException("could not find method on type [" + contractTypeName + "] method name: " + methodName);
                }
            }

            return methodInfo;
        }

        [WritableValue]
        string methodName;
        [WritableValue]
        string serviceName;

        readonly Log log = new Log("FlowStep");




        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                OutcomeScenarioData[] result;

                // Builds exactly one "Done" scenario. A non-void return type adds an "Output"
                // description made from the type's inner type, array flag and nullability, so an
                // int[] return is described as an array Output.
                MethodInfo methodInfo = this.GetMethodInfo(false);
                if (methodInfo == null || methodInfo.ReturnType == typeof(void))
                {
                    result = new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("Done")
                    };
                }
                else
                {
                    Type paramType = methodInfo.ReturnType;
                    DataDescription[] outputData = new[]{
                        new DataDescription((QuameVex)paramType.GetInnerType(), "Output", paramType.IsArray, paramType.IsNullable(), false )
                        };
                    result = new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("Done", outputData)
                    };
                }

                return result;
            }
        }

        public InvokeInternalServiceMethodStep()
        {
        }

        /// <summary>
        /// All three names must be non-empty; an ArgumentException naming the bad parameter is
        /// thrown otherwise.
        /// </summary>
        public InvokeInternalServiceMethodStep(string contractTypeName, string methodName, string serviceName)
        {
            if (string.IsNullOrEmpty(contractTypeName))
            {
                throw new ArgumentException("contractTypeName cannot be null nor empty", "contractTypeName");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentException("methodName cannot be null nor empty", "methodName");
            }

            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException("serviceName cannot be null nor empty", "serviceName");
            }

            this.contractTypeName = contractTypeName;
            this.methodName = methodName;
            this.serviceName = serviceName;
        }

        public virtual void AddedToFlow()
        {
            if (this.Flow != null && this.FlowStep != null)
            {
                // Derives the default step name by splitting the method name into words and adding
                // a " {0}" placeholder; only steps that have both a flow and a flow step get it.
                FlowEditService.SetDefaultStepName(this.Flow, this.FlowStep, StringUtils.SplitCamelCaseString(methodName, false) + " {0}");
                    
                throwErrorIfNullIsNotExpected = true;
            }
        }

        public virtual void RemovedFromFlow()
        {
        }

        public ResultData Run(StepStartData data)
        {
            Type contractType = TypeUtilities.FindTypeByFullName(contractTypeName, true);

            if (contractType == null)
            {
                throw new LoggedException(string.Format("contract type not found '{0}'", contractTypeName));
            }

            MethodInfo mi = GetMethodInfo();
            if (mi == null)
            {
                throw new LoggedException("method info not found");
            }

            // When no instance is registered for the contract, the first public type found that
            // isn't the contract itself is created with its parameterless constructor and
            // registered. If no such type is found, nothing is registered and the code continues
            // to GetService.
            if (!ServicesHolder.ContainsService(contractType))
            {
                try
                {
                    Type[] implementers = TypeUtilities.FindAllPublicTypes(contractType, true, false);
                    if (implementers != null)
                    {
                        Type implementation = implementers.FirstOrDefault(t => t != contractType);

                        if (implementation != null)
                        {
                            ServicesHolder.RegisterService(contractType, Activator.CreateInstance(implementation));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while finding or creating the implementation is reported as an
                    // unhosted service, with the original exception kept as the inner exception.
                    throw new LoggedException(string.Format("service with contract '{0}' is not hosted", contractType), ex);
                }
            }

            if (this.Context == UserContextType.UserIDAndPassword)
            {
                // Credentials go into thread-static fields before GetUserContext runs below,
                // because that method reads them from there.
                runUserID = data.Data["UserID"]?.ToString();
                runPassword = data.Data["Password"]?.ToString();
            }

            if (this.Context == UserContextType.SessionID)
            {
                sessionID = data.Data["SessionID"]?.ToString();
            }

            // The user context must be added first, because InputData leaves out the method's
            // first parameter when RequireAuth is true.
            List<object> invokeParameters = new List<object>();

            if (this.RequireAuth)
            {
                invokeParameters.Add(this.GetUserContext());
            }

            // InputData also lists the UserID, Password or SessionID inputs, so those names are
            // required in the data but skipped as arguments. Every listed input must be present as
            // a key, even when its value is null.
            foreach (DataDescription inputParam in this.InputData)
            {
                if (!data.Data.ContainsKey(inputParam.Name))
                {
                    throw new LoggedException(string.Format("missing input '{0}'", inputParam.Name));
                }

                if (this.Context == UserContextType.UserIDAndPassword && (inputParam.Name == "UserID" || inputParam.Name == "Password"))
                {
                    // skip the extra inputs that start with user or a password, dealt with previously
                    continue;
                }

                if (inputParam.Name == "SessionID" && Context == UserContextType.SessionID)
                {
                    continue;
                }

                object val = data.Data[inputParam.Name];
                // Matches by parameter name; an input with no matching parameter adds no argument.
                ParameterInfo param = mi.GetParameters().FirstOrDefault(pi => pi.Name == inputParam.Name);

                if (param != null)
                {
                    if (val == null)
                    {
                        // A null value is passed unchanged; the null check before Invoke may still
                        // reject it.
                        invokeParameters.Add(val);
                    }
                    else if (val.GetType() == param.ParameterType || param.ParameterType.IsInstanceOfType(val))
                    {
                        invokeParameters.Add(val);
                    }
                    else
                    {
                        // A value whose runtime type isn't assignable to the parameter is
                        // converted to the parameter type first.
                        invokeParameters.Add(TypeUtilities.ChangeType(val, param.ParameterType));
                    }
                }
            }
            log.Debug("getting instance of service '{0}'", contractTypeName);

            object instance = ServicesHolder.GetService(contractType);

            ResultData result = new ResultData("Done");

            log.Debug("invoking service method '{0}'", mi.Name);
            try
            {
                if (ThrowErrorIfNullIsNotExpected)
                {
                    // Throws BusinessRuleException for a null argument of a non-nullable
                    // parameter; the catch below rethrows it unchanged because of its type.
                    InvokeMethodUtility.ThrowErrorIfNullIsNotAllowed(mi, invokeParameters.ToArray());
                }

                // The argument array matches the parameters by position, so it holds the user
                // context, if any, and then the inputs in InputData order.
                object methodResult = mi.Invoke(instance, invokeParameters.ToArray());

                if (mi.ReturnType != typeof(void))
                {
                    // Output is added only for non-void methods, which matches the Output
                    // description in OutcomeScenarios.
                    result.Add("Output", methodResult);
                }
            }
            catch (Exception ex)
            {
                // Unwraps reflection wrappers only for the type test; the bare throw below
                // rethrows the exception exactly as it was caught.
                ex = ex.GetFirstNonReflectionException();
                if (ex is BusinessRuleException ||
                    ex is APIException ||
                    mi.GetCustomAttribute<ThrowsExceptionAttribute>() != null)
                {
                    throw;
                }
                throw new LoggedException(string.Format("error calling service method '{0}'", mi.Name), ex);
            }

            return result;
        }

        private AbstractUserContext GetUserContext()
        {
            // Must run after Run has stored the thread-static SessionID or user ID and password
            // for the current thread. The CurrentUser case requires a root user context, the
            // System case asks SessionService for the system context, and the other two cases
            // reject empty stored values.
            switch (this.Context)
            {
                case UserContextType.CurrentUser:
                    if (UserContextHolder.GetRootUserContext() == null)
                    {
                        throw new LoggedException("there's no current user");
                    }

                    return UserContextHolder.GetRootUserContext();
                case UserContextType.System:
                    return SessionService.GetInstance().GetSystemUserContext();
                case UserContextType.SessionID:
                    if (string.IsNullOrEmpty(sessionID))
                    {
                        throw new LoggedException("SessionID must be filled in");
                    }
                    return new SessionUserContext() { SessionValue = sessionID };
                case UserContextType.UserIDAndPassword:
                    if (string.IsNullOrEmpty(runUserID))
                    {
                        throw new LoggedException("UserID must be filled in");
                    }

                    if (string.IsNullOrEmpty(runPassword))
                    {
                        throw new LoggedException("Password must be filled in");
                    }

                    return new PasswordCredentialsUserContext() { UserID = runUserID, Password = runPassword };
                default:
                    throw new NotSupportedException(string.Format("Context '{0}' is not supported", this.Context));
            }
        }

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get
            {
                // Returns null when the method can't be resolved. Otherwise it lists the
                // parameters in declaration order, dropping the auth parameter and out parameters,
                // and then appends context inputs. For example, Find(AbstractUserContext ctx, int
                // id, out string msg) with a SessionID context gives id and SessionID.
                MethodInfo methodInfo = GetMethodInfo(false);
                if (methodInfo == null)
                {
                    return null;
                }

                if (GetMethodInfo().GetParameters() == null)
                {
                    return null;
                }

                List<DataDescription> result = new List<DataDescription>();
                IEnumerable<ParameterInfo> withoutAuthParams = RequireAuth
                    ? GetMethodInfo().GetParameters().Skip(1)
                    : GetMethodInfo().GetParameters();

                foreach (ParameterInfo pi in withoutAuthParams)
                {
                    if (!pi.IsOut)
                    {
                        result.Add(new DataDescription(new QuameVex(pi.ParameterType.GetInnerType()), pi.Name, pi.ParameterType.IsArray, pi.ParameterType.IsNullable(), false));
                    }
                }

                if (Context == UserContextType.UserIDAndPassword)
                {
                    result.Add(new DataDescription(new QuameVex(typeof(string)), "UserID", false, false, false));
                    // The Password entry gets a password text editor attribute; UserID has none.
                    result.Add(new DataDescription(new QuameVex(typeof(string)), "Password", false, false, false) { EditorAttribute = new PasswordTextAttribute() });
                }

                if (Context == UserContextType.SessionID)
                {
                    result.Add(new DataDescription(new QuameVex(typeof(string)), "SessionID", false, false, false));
                }

                return result.ToArray();
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            try
            {
                // Resolves the method only when both names are present; any failure becomes a
                // single issue carrying the exception message, and null means nothing was found
                // wrong.
                if (!string.IsNullOrEmpty(this.MethodName) && !string.IsNullOrEmpty(this.ContractTypeName))
                {
                    this.GetMethodInfo();
                }
            }
            catch (Exception ex)
            {
                return new ValidationIssue[] { new ValidationIssue(this, ex.Message) };
            }

            return null;
        }
    }
}
