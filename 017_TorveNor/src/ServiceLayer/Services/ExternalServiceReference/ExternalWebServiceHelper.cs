/*
 * Calls a method on a generated web service client, chosen by names at run time, entirely through
 * reflection. InvokeMethod finds the client class and builds an instance. It points the instance
 * at the given URL, copies user name credentials and resolves the method through
 * GetMethodInfoFromType. It then maps the caller's inputs onto the parameters and returns the
 * result followed by the by-ref values. GetClientType and GetMethodInfo find the same types and
 * methods for other code, loading a client assembly from disk when the type is not yet known.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using System.Security.Cryptography;
using Microsoft.AspNetCore.SignalR;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public static class ExternalWebServiceHelper
    {        
        internal const string DEFAULT_WEBSERVICE_CLIENT_NAMESPACE = "Decisions.WebServices.Clients";
		private const string CODE_BUCKET_PREFIX = "ExternalReferences.WebService.";
		internal static string[] DotNetReferences = new string[]
			{
				"mscorlib.dll",
				"System.dll",
				"System.Core.dll",
				"System.Data.dll",
				"System.Web.Services.dll",
				"System.Xml.dll",
				"System.Xml.Linq.dll"
			};
        private static readonly Log log = new Log("Utilities");
		
		
		/// <summary>
		/// Puts CODE_BUCKET_PREFIX in front of the name, so "Billing" becomes
		/// "ExternalReferences.WebService.Billing".
		/// </summary>
		public static string GetCodeBucketName(string name)
		{
			return CODE_BUCKET_PREFIX + name;
		}

		/// <summary>
		/// Registers every newly loaded serializable type of the service's client namespace.
		/// </summary>
		internal static void RegisterWebServiceTypes(string webServiceName)
		{
			  // A type qualifies only when its namespace exactly equals the client namespace, then
			  // ".", then the service name, so deeper namespaces are left out;
			  // SerializableAttribute must be declared on the type itself, since inherit is false.
			  foreach(Type t in TypeUtilities.GetNewTypes())
                if(t.Namespace == DEFAULT_WEBSERVICE_CLIENT_NAMESPACE + "." + webServiceName && t.GetCustomAttributes(typeof(SerializableAttribute), false).Length > 0)
                    ServiceTypeRegistrator.RegisterDataType(t);
		}

		/// <summary>
		/// Expects inputs to hold one value for each parameter that is not out, in parameter order.
		/// Example: for Find(int id, out string name) with inputs [7], args become [7, starting
		/// value] and the returned array is [return value, final name].
		/// </summary>
		public static object[] InvokeMethod(string url, string dllPath, string className, string methodName,
            string messageName, bool shareSession, object[] inputs, Credentials credentials, bool useWindowsCreds)
        {
            
            log.Debug("instantiating service client '{0}'", className);
			object client = null;

			// Create instance of client.
			Type cls = TypeUtilities.FindTypeByFullName(className, true);
            if (cls == null)
				throw new InvalidOperationException("Service client class '" + className + "' not found.");

            // Workaround fo constructors without URL parameter
            Type clientConfigType = TypeUtilities.FindTypeByFullName(className + "+EndpointConfiguration", true);
            // With a nested EndpointConfiguration enum and a constructor taking only that enum,
            // the client gets the value Enum.GetValues lists first; otherwise the parameterless
            // constructor is used, which throws if the class has none.
            if (clientConfigType?.IsEnum == true)
            {
                var configCtor = cls.GetConstructors().FirstOrDefault(c =>
                {
                    var args = c.GetParameters();
                    return args != null && args.Length == 1 && args[0].ParameterType == clientConfigType;
                });
                if (configCtor != null)
                    client = configCtor.Invoke(new object[] { Enum.GetValues(clientConfigType).GetValue(0) });
            }
            if(client == null)
                client = Activator.CreateInstance(cls);
            // The call goes to the given url, not to the client's configured default endpoint.
            if (!string.IsNullOrEmpty(url) && client?.GetType().GetProperty("Endpoint")?.GetValue(client) is ServiceEndpoint endpoint)
                endpoint.Address = new EndpointAddress(url);
            
            

            // Only user name and password are copied, and only when the client has a
            // ClientCredentials property of that type.
            if (credentials != null)
            {
                var clientCredentialsProp = client?.GetType().GetProperty("ClientCredentials");
                var clientCreds = clientCredentialsProp?.GetValue(client) as ClientCredentials;
                if(clientCreds != null)
                {
                    clientCreds.UserName.UserName = credentials.UserName;
                    clientCreds.UserName.Password = credentials.Password;
                }
            }


            if (client == null)
                throw new LoggedException(string.Format("Could not get client {0} {1} {2}", className, shareSession, url));
			MethodInfo method = GetMethodInfoFromType(className, methodName, messageName, client.GetType());
			if (method == null)
				throw new LoggedException("method info not found");

			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			int inputIndex = 0;
			// inputIndex advances only for parameters that are not out, so out parameters take no
			// slot in inputs.
			for (int i = 0; i < parameters.Length; i++)
			{
				if (parameters[i].IsOut)
				{
					object param = CreateRefParameter(parameters[i]);
					args[i] = param;
				}
				else
				{
					object input = inputs[inputIndex];
					// A null input is passed as is, and an input already assignable to the
					// parameter type is passed unchanged; any other input is logged as a mismatch
					// and converted by TypeUtilities.ChangeTypeWithMessage.
					if (input == null)
							args[i] = null;
					else if (input.GetType() == parameters[i].ParameterType || parameters[i].ParameterType.IsInstanceOfType(input))
						args[i] = input;
					else
					{
                        // Both assemblies are logged because equal full names from different
                        // assemblies still do not match; dynamic assemblies have no file, so their
                        // location is skipped.
                        log.Warn("Type mismatch.  " + input.GetType().FullName + " " + input.GetType().Assembly.ToString() + "  " + (input.GetType().Assembly.IsDynamic ? "" : input.GetType().Assembly.Location)
                           + " -- To -- " + parameters[i].ParameterType.FullName + " " + parameters[i].ParameterType.Assembly.ToString() + "  " + (parameters[i].ParameterType.Assembly.IsDynamic ? "" : parameters[i].ParameterType.Assembly.Location));
						
						args[i] = TypeUtilities.ChangeTypeWithMessage(input, parameters[i].ParameterType, null);
					}
					inputIndex++;
				}
			}

			List<object> results = new List<object>();

			
			log.Debug("invoking service client method '{0}'", method.Name);
			try
			{
				object result = method.Invoke(client, args);

				results.Add(result);
				// Out and ref parameters are both by-ref, and reflection writes their final values
				// back into args, so each one adds an entry after the return value (null for
				// void).
				for (int i = 0; i < parameters.Length; i++)
				{
					if (parameters[i].ParameterType.IsByRef)
						results.Add(args[i]);	
				}

				return results.ToArray();
			}
			catch (Exception ex)
			{
				// Logs the exception, every argument's type and every parameter's type, then
				// rethrows the caught exception.
				log.Warn(ex, "error calling service client method '{0}'", method.Name);
				while(ex != null && ex is TargetInvocationException)
                    ex = ex.InnerException;
				if(args != null)
                    foreach(object arg in args)
                    {
                        if (arg == null)
                            log.Warn("parm = null");
                        else
                            log.Warn("parm = " + arg.GetType().FullName + " " + arg.GetType().Assembly.ToString() + "  " + (arg.GetType().Assembly.IsDynamic ? "" : arg.GetType().Assembly.Location));
                    }
				if(parameters != null)
                    foreach(ParameterInfo parameterInfo in parameters)
                    {
                        log.Warn("parm type = " + parameterInfo.ParameterType.FullName + " " + parameterInfo.ParameterType.Assembly.ToString() + "  " + (parameterInfo.ParameterType.Assembly.IsDynamic ? "" : parameterInfo.ParameterType.Assembly.Location));
                    }
                throw;
            }
		}
				
		/// <summary>
		/// Takes the starting value from the type behind the by-ref type, string for string&amp;;
		/// any failure becomes a LoggedException naming the parameter.
		/// </summary>
		private static object CreateRefParameter(ParameterInfo parameter)
		{
			try
			{
				return parameter.ParameterType.GetElementType().GetDefaultValue();
			}
			catch (Exception ex)
			{
				throw new LoggedException(string.Format("Parameter {0} could not be instantiated", parameter.Name), ex);
			}
		}

        public static MethodInfo GetMethodInfo(string className, string methodName, string messageName, string dllPath = null)
        {
            Type type = GetClientType(className, dllPath);
            return GetMethodInfoFromType(className, methodName, messageName, type);
        }

        /// <summary>
        /// Takes the first public method named methodName; GetMethods returns methods in no set
        /// order, so for overloads which one is found is not fixed. A null type or no match throws
        /// LoggedException.
        /// </summary>
        public static MethodInfo GetMethodInfoFromType(string className, string methodName, string messageName, Type t)
        {
            if (t == null)
				throw new LoggedException("could not find type: " + className);

			MethodInfo methodInfo;
			if (String.IsNullOrEmpty(messageName))
			{
                methodInfo = t.GetMethods().FirstOrDefault(m => m.Name == methodName);
                if (methodInfo == null)
					throw new LoggedException("could not find method on type [" + className + "] method name: " + methodName);
			}
			else
			{
				methodInfo = t.GetMethods().FirstOrDefault(m => m.Name == methodName);

				if (methodInfo == null)
					throw new LoggedException("could not find method on type [" + className + "] method name: " + methodName + " message name : " + messageName);

			}
            return methodInfo;
        }

		/// <summary>
		/// Searches known types first; only if that fails and dllPath is given is the file loaded
		/// with Assembly.LoadFrom and the search repeated. Returns null if the type is still not
		/// found.
		/// </summary>
		public static Type GetClientType(string className, string dllPath = null)
		{
			Type type = TypeUtilities.FindTypeByFullName(className, false);
			
			if (type == null && !string.IsNullOrEmpty(dllPath))
			{
				FileInfo dll = new FileInfo(dllPath);
				if (!dll.Exists)
					throw new LoggedException(string.Format("external service ref dll {0} doesn't exist", dll.FullName));
				
				var assembly = Assembly.LoadFrom(dll.FullName);
				if(assembly == null)
					throw new LoggedException(string.Format("client dll not found {0}", dllPath));

				type = TypeUtilities.FindTypeByFullName(className, false);
			}
			return type;
		}

		public static string GetClientAssemblyLocation(string className)
		{
			var type = GetClientType(className);
			if (type == null)
				throw new LoggedException(string.Format("The webservice client type not found: '{0}'", className));

			return type.Assembly.Location;
		}
    }
}
