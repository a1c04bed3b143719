using System;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// This attribute makes sure the method is only accessible by users if they have a specific service module permission defined.
    /// You need to either use it in combination with one of the IUserContextCheckAttribute attributes to define exactly what permissions you need.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UserSecurityCheckAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// Checks to make sure the user account has the right to access
        /// this method
        /// </summary>
        /// <param name="beforeInvokeData">Access to the paramter, method type and other stuff</param>
        /// <returns></returns>
        public override TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Only methods whose first parameter is declared exactly as AbstractUserContext are
            // checked. A parameter typed as a subclass, or a context in any other position, skips
            // the whole check and the call goes ahead.
            if ((beforeInvokeData.MethodType == TorveNor.AOP.MethodType.Method)
                && (beforeInvokeData.Parms != null)
                && (beforeInvokeData.Parms.Length > 0)
                && (beforeInvokeData.Parms[0].ParamType == typeof(AbstractUserContext)))
            {
                // Because inherit is false, only an IgnoreAccessRestrictionsAttribute placed on
                // this exact method counts; one on an overridden base method does not.
                if (beforeInvokeData.MethodInfo.GetCustomAttributes(typeof(IgnoreAccessRestrictionsAttribute), false).Length > 0)
                    return null;


                // A null context is rejected before the cast, so the account lookup below never
                // runs on null.
                if (beforeInvokeData.Parms[0].Value == null)
                    throw new LoggedException("userContext cannot be null");

                var userContext = (AbstractUserContext)beforeInvokeData.Parms[0].Value;

                if (beforeInvokeData.MethodTarget == null)
                    throw new LoggedException("beforeInvokeData.MethodTarget is null");


                // The rights type comes from the runtime type of the target, so an
                // ISecuredEntityService<T> implemented on a base class still counts.
                var serviceModuleRight = FindServiceModuleRight(beforeInvokeData.MethodTarget.GetType());

                if (serviceModuleRight == null)
                    throw new LoggedException("service is not a secured service");

                // A null result means the account has no rights for this module at all. It raises
                // UserNotAuthorizedException rather than LoggedException, so callers can tell a
                // missing permission from a wiring problem.
                AbstractModuleRights userRights = userContext.GetAccount().GetUserRights(serviceModuleRight);
                if (userRights == null)
                {                    
                    // not really a programming error, but more of a operational error
                    throw new UserNotAuthorizedException("user does not have service module rights " + serviceModuleRight.FullName + " assigned");
                }

                    
                // Each check attribute throws to deny access, and every one must pass. Inherit is
                // true, so attributes on an overridden base method also apply. GetCustomAttributes
                // does not guarantee an order, so no check may rely on running before another.
                foreach (AbstractCheckAuthorizationAttribute checkAuthAttribute in beforeInvokeData.MethodInfo.GetCustomAttributes(typeof(AbstractCheckAuthorizationAttribute), true))
                    checkAuthAttribute.CheckAuthorization(userContext, userRights);
                
            }
            

            // Returning null gives no special instructions, so the intercepted method runs
            // normally.
            return null;
        }

        /// <summary>
        /// Nothing to do after
        /// </summary>
        /// <param name="afterInvokeData">Access to the method sent in, the method type, result and everything else</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // nothing to do here
        }

        /// <summary>
        /// Returns the T of the first closed ISecuredEntityService&lt;T&gt; found, or null when
        /// there is none. If a type implements it for several T, the one returned depends on
        /// GetInterfaces order, which is not guaranteed.
        /// </summary>
        private static Type? FindServiceModuleRight(Type serviceType)
        {
            foreach (Type interfaceType in serviceType.GetInterfaces())
            {
                // The open generic definition is compared, so any closed form matches, for example
                // ISecuredEntityService<SomeRights>.
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(ISecuredEntityService<>))
                {
                    return interfaceType.GetGenericArguments()[0];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// This attribute makes sure that user are not allowed to access a designer service if they are not in the designers group
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UserDesignerSecurityCheckAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// Checks to make sure the user account has the right to access
        /// this method
        /// </summary>
        /// <param name="beforeInvokeData">Access to the paramter, method type and other stuff</param>
        /// <returns></returns>
        public override TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Same gate as UserSecurityCheckAttribute: the first parameter must be declared
            // exactly as AbstractUserContext, or nothing is checked.
            if ((beforeInvokeData.MethodType == TorveNor.AOP.MethodType.Method)
                && (beforeInvokeData.Parms != null)
                && (beforeInvokeData.Parms.Length > 0)
                && (beforeInvokeData.Parms[0].ParamType == typeof(AbstractUserContext)))
            {
                // Only an attribute declared directly on this method bypasses the check.
                if (beforeInvokeData.MethodInfo.GetCustomAttributes(typeof(IgnoreAccessRestrictionsAttribute), false).Length > 0)
                    return null;


                // The context must be present before its account can be read.
                if (beforeInvokeData.Parms[0].Value == null)
                    throw new LoggedException("userContext cannot be null");

                var userContext = (AbstractUserContext)beforeInvokeData.Parms[0].Value;

                // Administrators skip the designer group check entirely.
                if (!userContext.GetAccount().IsAdministrator()) {
                    Group[] groups = userContext.GetAccount().GetGroupsForCurrentAccount();
                    // When the group list is null the call is allowed. Membership is an exact,
                    // case-sensitive match on GroupId.
                    if (groups != null && groups.FirstOrDefault(x => x.GroupId == "DESIGNERS GROUP") == null) {
                            throw new LoggedException("User is not authorized to import into this environment.");
                    }
                }
            }


            return null;
        }

        /// <summary>
        /// Nothing to do after
        /// </summary>
        /// <param name="afterInvokeData">Access to the method sent in, the method type, result and everything else</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // nothing to do here
        }

        private static Type? FindServiceModuleRight(Type serviceType)
        {
            foreach (Type interfaceType in serviceType.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(ISecuredEntityService<>))
                {
                    return interfaceType.GetGenericArguments()[0];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Logs a particular method when it is called
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LogCallStartAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// Parameter values are logged unless the constructor turns this off.
        /// </summary>
        private bool logParams = true;

        /// <summary>
        /// Create a Log Call Attribute
        /// </summary>
        public LogCallStartAttribute()
            : this(true)
        {
        }

        /// <summary>
        /// Create a Log Call Attribute and toggle recording parameters
        /// </summary>
        /// <param name="logParameterValues">set to false, if you don't want to log XML parameters</param>
        public LogCallStartAttribute(bool logParameterValues)
            : this(logParameterValues, null)
        {
        }

        /// <summary>
        /// Create a Log Call Attribute with a list of methods you don't want to record
        /// </summary>
        /// <param name="methodNamesToExclude"></param>
        public LogCallStartAttribute(string[] methodNamesToExclude)
            : this(true, methodNamesToExclude)
        {
        }

        /// <summary>
        /// Null when no exclusion list was given.
        /// </summary>
        private string[] methodsToExclude = null;

        /// <summary>
        /// Create a Log Call Attribute
        /// </summary>
        /// <param name="logParameterValues">set to false, if you don't want to record parameters</param>
        /// <param name="methodNamesToExclude">List of methods you don't want to record</param>
        public LogCallStartAttribute(bool logParameterValues, string[] methodNamesToExclude)
        {
            this.logParams = logParameterValues;
            this.methodsToExclude = methodNamesToExclude;
        }

        /// <summary>
        /// Log the calling of the method
        /// </summary>
        /// <param name="beforeInvokeData">Stuf</param>
        /// <returns></returns>
        public override AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
                        
            string message = "---- Starting: " + beforeInvokeData.MethodName;
            if (beforeInvokeData.Parms != null && this.logParams)
            {
                // Parameter values are appended only when an exclusion list was supplied and this
                // method is not in it. With a null list, only the method name is logged.
                if (methodsToExclude != null && !methodsToExclude.Contains(beforeInvokeData.MethodName))
                {
                    foreach (TorveNor.AOP.AspectParameter param in beforeInvokeData.Parms)
                    {
                        // Each value is rendered through ToString, and a null value is written as
                        // "<null>".
                        message += System.Environment.NewLine + param.Name + " = "
                            + (param.Value == null ? "<null>" : param.Value.ToString());
                    }
                }
            }


            // Written at debug level, so nothing appears unless debug logging is on for GENERAL.
            LogConstants.GENERAL.Debug(message);

            return null;
        }

        /// <summary>
        /// Do nothing after the call
        /// </summary>
        /// <param name="afterInvokeData">Stuff</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // Do nothing currently.
        }
    }

    /// <summary>
    /// Logs the parameters
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LogCallEndAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// One static log shared by every instance of this attribute.
        /// </summary>
        private static Log log = new Log("LogCallEndAttribute");

        private bool logParams = true;

        /// <summary>
        /// Create a Log Call Attribute
        /// </summary>
        public LogCallEndAttribute()
            : this(true)
        {
        }

        /// <summary>
        /// Create a Log Call Attribute and toggle recording parameters
        /// </summary>
        /// <param name="logParameterValues">set to false, if you don't want to log XML parameters</param>
        public LogCallEndAttribute(bool logParameterValues)
            : this(logParameterValues, null)
        {
        }

        /// <summary>
        /// Create a Log Call Attribute with a list of methods you don't want to record
        /// </summary>
        /// <param name="methodNamesToExclude"></param>
        public LogCallEndAttribute(string[] methodNamesToExclude)
            : this(true, methodNamesToExclude)
        {
        }

        private string[] methodsToExclude = null;

        /// <summary>
        /// Create a Log Call Attribute
        /// </summary>
        /// <param name="logParameterValues">set to false, if you don't want to record parameters</param>
        /// <param name="methodNamesToExclude">List of methods you don't want to record</param>
        public LogCallEndAttribute(bool logParameterValues, string[] methodNamesToExclude)
        {
            this.logParams = logParameterValues;
            this.methodsToExclude = methodNamesToExclude;
        }

        /// <summary>
        /// Log the method before its invoked
        /// </summary>
        /// <param name="beforeInvokeData">Access to parameters, definitions, etc</param>
        /// <returns></returns>
        public override AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Do nothing
            return null;
        }


        /// <summary>
        /// Log the method when its after its invoked
        /// </summary>
        /// <param name="afterInvokeData">Access to parameters, definitions, etc</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // The time taken and the return value are always logged, whatever the parameter
            // settings are.
            string message = string.Format("---- Ending: {0}. Time : {1}\r\n", afterInvokeData.MethodName, afterInvokeData.TimeTaken.ToString());
            message += "return value: " + (afterInvokeData.ResultValue == null ? "<null>" : afterInvokeData.ResultValue.ToString());

            if (afterInvokeData.Parms != null && this.logParams)
            {
                // The same rule as LogCallStartAttribute: parameters are listed only when an
                // exclusion list exists and does not contain the method name.
                if (methodsToExclude != null && !methodsToExclude.Contains(afterInvokeData.MethodName))
                {
                    foreach (TorveNor.AOP.AspectParameter param in afterInvokeData.Parms)
                    {
                        message += System.Environment.NewLine + param.Name + " = "
                            + (param.Value == null ? "<null>" : param.Value.ToString());
                    }
                }
            }

            log.Debug(message);
        }
    }

    /// <summary>
    /// Registers a user as the person who is using the resource
    /// This will be stored on the current thread, and we'll also return
    /// an exception if it's not registered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class RegisterUserAttribute : TorveNor.AOP.AspectMethodAttribute, TorveNor.AOP.IOnExceptionMethodAttribute
    {
        /// <summary>
        /// Register the user context
        /// </summary>
        /// <param name="beforeInvokeData">Access to the paramter, method type and other stuff</param>
        /// <returns>Null</returns>
        public override TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Every failure below is logged and then rethrown, so the caller still receives the
            // original exception.
            try {
                if ((beforeInvokeData.Parms != null) && (beforeInvokeData.Parms.Length > 0) && (beforeInvokeData.Parms[0].ParamType == typeof(AbstractUserContext)))
                {
                    if (beforeInvokeData.Parms[0].Value == null)
                    {
                        // A null context is allowed only when the method itself carries
                        // IgnoreUserContextMissing; otherwise a NullContextException is thrown.
                        if (beforeInvokeData.MethodInfo.GetCustomAttributes(typeof(IgnoreUserContextMissing), false).Length > 0)
                            return null;
                        throw new NullContextException("userContext cannot be null");
                    }
                    var userContext = (AbstractUserContext)beforeInvokeData.Parms[0].Value;

                    // The offline check runs before the password handler, so a non-administrator
                    // sees the offline message first.
                    if (Settings.GetSettings().Offline) {
                        if (!userContext.GetAccount().IsAdministrator()) {
                            throw new LoggedException("The server is in Offline Mode and only Administrators are allowed to access.");
                        }
                    }

                    // The handler is optional; when it is not set, credentials are not checked
                    // here.
                    if (PasswordCredentialsUserContext.PasswordHandler != null) {
                        PasswordCredentialsUserContext.PasswordHandler.CheckUserContext(userContext);
                    }


                    // Registration happens only after every check has passed, so a failed check
                    // leaves nothing registered.
                    UserContextHolder.Register(userContext);
                }
                return null;
            } catch (Exception e) {
                // Invalid sessions go to debug with duplicate filtering, which keeps repeated
                // stale sessions from flooding the security log. Every other exception is logged
                // as an error.
                if (!(e is InvalidUserSessionException)) {
                    LogConstants.SECURITY.Error(e, "Exception in method " + beforeInvokeData.MethodName + " on type " + beforeInvokeData.MethodInfo.DeclaringType.Name);
                } else {
                    LogConstants.SECURITY.LogDebugFilteredForDuplicates(this, "Invalid User Session - " + beforeInvokeData.Parms[0]);
                }
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Pull the context off
        /// </summary>
        /// <param name="afterInvokeData">Access to the method sent in, the method type, result and everything else</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // Mirrors the BeforeInvoke condition, so unregistering is only tried where the first
            // parameter is a user context.
            if ((afterInvokeData.Parms != null) && (afterInvokeData.Parms.Length > 0) && (afterInvokeData.Parms[0].ParamType == typeof(AbstractUserContext)))
            {
                // Methods marked IgnoreUserContextMissing are skipped here, whatever the context
                // value.
                if (afterInvokeData.MethodInfo.GetCustomAttributes(typeof(IgnoreUserContextMissing), false).Length > 0)
                    return;

                if (afterInvokeData.Parms[0].Value == null)
                    throw new LoggedException("userContext cannot be null");

                UserContextHolder.UnRegister((AbstractUserContext)afterInvokeData.Parms[0].Value, true);
            }
        }

        /// <summary>
        /// Runs when the intercepted method throws, so the context is also unregistered on the
        /// failure path.
        /// </summary>
        public void OnException(TorveNor.AOP.AspectOnExceptionMethodAttribute.OnExceptionData onExceptionData) {
            if ((onExceptionData.Parms != null) && (onExceptionData.Parms.Length > 0) && (onExceptionData.Parms[0].ParamType == typeof(AbstractUserContext)))
            {
                if (onExceptionData.MethodInfo.GetCustomAttributes(typeof(IgnoreUserContextMissing), false).Length > 0)
                    return;

                if (onExceptionData.Parms[0].Value == null)
                    throw new LoggedException("userContext cannot be null");

                UserContextHolder.UnRegister((AbstractUserContext)onExceptionData.Parms[0].Value, true);
            }
        }
    }

    /// <summary>
    /// This attribute tells us that we don't care if there is no user context. Use this sparingly and
    /// be aware that it could be a security issue. It should only be used by the request and response methods
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class IgnoreUserContextMissing : Attribute
    {
    }

    /// <summary>
    /// Makes sure the request doesn't go through until the service has been Initialized
    /// (or has changed status to Started)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WaitForInitializationAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// Rejects the call while the instance has not started yet
        /// </summary>
        /// <param name="beforeInvokeData">Access to the paramter, method type and other stuff</param>
        /// <returns>Always null</returns>
        public override TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Any status other than Started rejects the call, including states after startup.
            // Nothing waits here; the caller gets InitializationInProgressException at once.
            if (Settings.InstanceSettings.Status != InstanceStatus.Started) {
                LogConstants.SYSTEM.Debug("Initialization In Progress");
                throw new InitializationInProgressException();
            }

            return null;
        }

        /// <summary>
        /// Nothing to do after
        /// </summary>
        /// <param name="afterInvokeData">Access to the method sent in, the method type, result and everything else</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            // nothing to do here
        }
    }

    /// <summary>
    /// An attribute to help with troubleshooting, this will write out an XML file for the result object
    /// being sent out
    /// </summary>
    public class LogMethodResultAsXmlAttribute : TorveNor.AOP.AspectMethodAttribute
    {
        /// <summary>
        /// Nothing to do before
        /// </summary>
        /// <param name="beforeInvokeData">Access to the paramter, method type and other stuff</param>
        /// <returns>null</returns>
        public override TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // Nothing to do
            return null;
        }

        /// <summary>
        /// Write the xml file out with the result
        /// </summary>
        /// <param name="afterInvokeData">Access to the method sent in, the method type, result and everything else</param>
        public override void AfterInvoke(TorveNor.AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
            object resultValue = afterInvokeData.ResultValue;

            // A null result writes no file.
            if (resultValue != null)
            {
                // Each file is named with the method name plus the current tick count, for example
                // GetItems_638000000000000000.xml, so repeated calls produce separate files in the
                // base directory.
                System.Xml.XmlTextWriter xmlWriter = null;
                // Turn the object into XML
                xmlWriter = new System.Xml.XmlTextWriter(System.IO.Path.Combine(BaseDirectoryConstant.BaseDirectory, afterInvokeData.MethodName + "_" + TorveNor.Utilities.DateUtilities.Now().Ticks.ToString() + ".xml"), System.Text.Encoding.UTF8);

                // The serializer is built for the runtime type of the result, not the declared
                // return type.
                System.Runtime.Serialization.DataContractSerializer contractSerialier = new System.Runtime.Serialization.DataContractSerializer(resultValue.GetType());

                // Write it out to a buffer
                contractSerialier.WriteObject(xmlWriter, resultValue);
                // Flushed before closing so all buffered XML reaches the file.
                xmlWriter.Flush();
                xmlWriter.Close();
            }
        }
    }
}
