/*
 * Calls WCF services through client proxies that are found by class name and, when needed, loaded
 * from a DLL at run time. GetMetadataSet downloads a service's metadata by HTTP GET. InvokeMethod
 * resolves the client type and method by reflection and builds the argument array from the
 * caller's inputs. It then creates the client through GetClientObject, using a binding built from
 * a ServiceBindingDefinition, and may set user-name credentials and HTTP headers. It returns the
 * return value followed by every by-ref argument. GetClientType is the shared lookup used by the
 * invoke, method-info and assembly-location paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	public static class ExternalServiceHelper
	{
		private static readonly Log log = new Log("Utilities");

		/// <summary>
		/// With no binding definition, the exchange client is built for HTTP GET on the URL and
		/// follows metadata references with no practical limit. With a definition, the client is
		/// built on that definition's binding, and the URL and mode are passed to GetMetadata
		/// instead. Credentials, when given, are sent as HTTP credentials in both branches.
		/// </summary>
		public static MetadataSet GetMetadataSet(string url, ServiceBindingDefinition metadataBinding, Credentials credentials)
		{
			MetadataSet metadataSet;
			if (metadataBinding == null)
			{
				MetadataExchangeClient metadataExchangeClient = new MetadataExchangeClient(new Uri(url), MetadataExchangeClientMode.HttpGet);
				metadataExchangeClient.ResolveMetadataReferences = true;
				metadataExchangeClient.MaximumResolvedReferences = int.MaxValue;
				if (credentials != null)
					metadataExchangeClient.HttpCredentials = new NetworkCredential(credentials.UserName, credentials.Password);
				metadataSet = metadataExchangeClient.GetMetadata();

			}
			else
			{
				MetadataExchangeClient metadataExchangeClient = new MetadataExchangeClient(metadataBinding.GetBinding());
				metadataExchangeClient.MaximumResolvedReferences = int.MaxValue;
				if (credentials != null)
					metadataExchangeClient.HttpCredentials = new NetworkCredential(credentials.UserName, credentials.Password);
				metadataSet = metadataExchangeClient.GetMetadata(new Uri(url), MetadataExchangeClientMode.HttpGet);
			}
			return metadataSet;
		}

		/// <summary>
		/// inputs holds values only for parameters that are not out, in declaration order; out
		/// parameters are filled by CreateRefParameter. Example: for M(int a, out string b, ref int
		/// c) the caller passes [a, c], and the result is [return value, b, c].
		/// </summary>
		public static object[] InvokeMethod(string url, ServiceBindingDefinition bindingDef, string dllPath, string className, string methodName, object[] inputs, Credentials credentials, HttpHeader[] httpHeaders)
		{
			var clientType = GetClientType(className, dllPath);
			if (clientType == null)
				throw new Exception(String.Format("client type not found '{0}'", className));
			var method = GetMethodInfoFromType(className, methodName, clientType);
			if (method == null)
				throw new Exception("method info not found");
			ParameterInfo[] methodParms = method.GetParameters();
			object[] parms = new object[methodParms.Length];
			// Advances only on non-out parameters, so inputs needs at least one entry per such
			// parameter or the indexing below fails.
			int realParmsIndex = 0;
			for (int i = 0; i < methodParms.Length; i++)
			{
				if (methodParms[i].IsOut)
				{
					object refParm = CreateRefParameter(methodParms[i]);
					parms[i] = refParm;
				}
				else
				{
					Object o = inputs[realParmsIndex];
					// A null input is passed as it is, with no type check or conversion.
					if (o == null)
					{
						parms[i] = null;
					}
					else
					{
						// Values that are neither of the exact parameter type nor assignable to it
						// are logged with both types' assemblies and then passed through
						// TypeUtilities.ChangeType. The assembly location is skipped for dynamic
						// assemblies because Assembly.Location is not available for them.
						if (o.GetType() == methodParms[i].ParameterType || methodParms[i].ParameterType.IsInstanceOfType(o))
						{
							parms[i] = o;
						}
						else
						{
							log.Warn("Type mismatch.  "
								+ o.GetType().FullName + " " + o.GetType().Assembly.ToString() + "  " + (o.GetType().Assembly.IsDynamic ? "" : o.GetType().Assembly.Location) + " -- To -- "
									+ methodParms[i].ParameterType.FullName + " " + methodParms[i].ParameterType.Assembly.ToString() + "  " + (methodParms[i].ParameterType.Assembly.IsDynamic ? "" : methodParms[i].ParameterType.Assembly.Location));

							parms[i] = TorveNor.Utilities.TypeUtilities.ChangeType(o, methodParms[i].ParameterType);
						}
					}
					realParmsIndex++;
				}
			}

			object client = GetClientObject(clientType, url, className, bindingDef,credentials);

			// By operator precedence this is true for a basic-HTTP definition with
			// UseBasicAuthentication set, or for a WS-HTTP definition when credentials were
			// passed. In the first case, null credentials end in the exception below. The user
			// name and password go into the proxy's ClientCredentials after construction, which
			// matches the Basic transport credential type set in GetClientObject for WS-HTTP.
			bool putCredentialsOnTheWire = ((bindingDef is BasicHttpServiceBindingDefinition && ((BasicHttpServiceBindingDefinition)bindingDef).UseBasicAuthentication) || bindingDef is WSHttpServiceBindingDefinition && credentials != null);

			if (putCredentialsOnTheWire)
			{
				log.Debug("getting ClientCredentials property from client via reflection");

				ClientCredentials cred = GetCredentialsPropertyFromClient(clientType, client);
				if (cred == null)
					throw new Exception("ClientCredentials is null");
				log.Debug("setting credentials");
				if (credentials == null)
				{
					throw new Exception("Credentials has not been specified.");
				}


				cred.UserName.UserName = credentials.UserName;
				cred.UserName.Password = credentials.Password;
			}

			// Headers are attached by opening an OperationContextScope on the proxy's InnerChannel
			// and storing an HttpRequestMessageProperty in the outgoing message properties, so
			// they apply to the call made while the scope is open. The finally block disposes the
			// scope after the call or on failure.
			OperationContextScope opContextScope = null;
			try
			{
				if (httpHeaders != null && httpHeaders.Length > 0)
				{
					var clientChannel = client.GetType().GetProperty("InnerChannel").GetValue(client) as IClientChannel;
					if (clientChannel != null)
					{
						opContextScope = new OperationContextScope((System.ServiceModel.IContextChannel)clientChannel);

						HttpRequestMessageProperty httpRequestProperty = new HttpRequestMessageProperty();
						foreach (HttpHeader header in httpHeaders)
							httpRequestProperty.Headers[header.Name] = header.Value;

						// Add the outgoing message header collection 
						OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;
					}
					else
						throw new Exception("Could not set HTTP headers for client");
				}

				List<object> results = new List<object>();
				log.Debug("invoking service client method '{0}'", method.Name);
				try
				{
					var v = method.Invoke(client, parms);
					results.Add(v);
					// The return value comes first, then each by-ref parameter (out or ref) in
					// declaration order, read back from parms after Invoke has written into it.
					for (int i = 0; i < methodParms.Length; i++)
					{
						if (methodParms[i].ParameterType.IsByRef)
						{
							results.Add(parms[i]);
						}
					}

					return results.ToArray();
				}
				catch (Exception e)
				{
					// On failure the supplied argument types and the declared parameter types are
					// logged with their assemblies, which shows when they come from different
					// assemblies. The exception is then rethrown with throw, which keeps its stack
					// trace.
					log.Error(e, String.Format("error calling service client method '{0}'", method.Name));

					//unpack exceptions to see inner exceptions
					for (; e != null && e is TargetInvocationException; e = e.InnerException)
					{ }

					if (parms != null)
					{
						foreach (var parm in parms)
						{
							if (parm == null)
							{
								log.Warn("parm = null");
							}
							else
							{
								log.Warn("parm = " + parm.GetType().FullName + " " + parm.GetType().Assembly.ToString() + "  " + (parm.GetType().Assembly.IsDynamic ? "" : parm.GetType().Assembly.Location));
							}
						}
					}
					if (methodParms != null)
					{
						foreach (var methodParm in methodParms)
						{
							log.Warn("parm type = " + methodParm.ParameterType.FullName + " " + methodParm.ParameterType.Assembly.ToString() + "  " + (methodParm.ParameterType.Assembly.IsDynamic ? "" : methodParm.ParameterType.Assembly.Location));
						}
					}


					throw;
				}
			}
			finally
			{
				if (opContextScope != null)
					opContextScope.Dispose();
			}
		}




		//this CAN return null
		private static object CreateRefParameter(ParameterInfo parameter)
		{
			try
			{
				// An out parameter's type is a by-ref type such as String&, so GetElementType
				// gives the underlying type, whose default value seeds the argument slot. Any
				// failure is rethrown with the parameter's name.
				Type type = parameter.ParameterType.GetElementType();
				return type.GetDefaultValue();
			}
			catch (Exception e)
			{
				throw new Exception(String.Format("Parameter {0} could not be instantiated", parameter.Name), e);
			}
		}

		/// <summary>
		/// Resolves the client type, loading dllPath if given, and returns the public method with
		/// that name, or null if there is none. A type that cannot be resolved throws.
		/// </summary>
		public static MethodInfo GetMethodInfo(string className, string methodName, string dllPath = null)
		{
			var clType = GetClientType(className, dllPath);
			return GetMethodInfoFromType(className, methodName, clType);
		}

		private static MethodInfo GetMethodInfoFromType(string className, string methodName, Type clientType)
		{
			if (clientType == null)
				throw new Exception(String.Format("client type not found '{0}'", className));

			// Type.GetMethod with a name alone throws AmbiguousMatchException when the method is
			// overloaded.
			return clientType.GetMethod(methodName);
		}

		/// <summary>
		/// The binding comes from the definition's GetBinding, and for WS-HTTP with credentials its
		/// transport credential type is switched to Basic before the proxy is built. The proxy type
		/// must expose a constructor taking a Binding and an EndpointAddress, or
		/// Activator.CreateInstance throws.
		/// </summary>
		public static object GetClientObject(Type clientType, string url, string className, ServiceBindingDefinition bindingDef, Credentials creds)
		{

			Binding bind = bindingDef.GetBinding();

			WSHttpBinding wsHttpBinding = bind as WSHttpBinding;
			if (wsHttpBinding != null && creds != null)
			{
				wsHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
			}
			

			var addr = new EndpointAddress(url);

			// create the service client
			log.Debug("Creating service client '{0}'", className);
			return Activator.CreateInstance(clientType, bind, addr);
		}

		/// <summary>
		/// Looks the type up by full name first. Only when that fails and a dllPath is given is the
		/// file checked, loaded and the lookup repeated. Returns null when the type is still not
		/// found, including when no dllPath is given; a missing file throws.
		/// </summary>
		public static Type GetClientType(string className, string dllPath = null)
		{
			Type type = TypeUtilities.FindTypeByFullName(className, false);

			//try to load it from dll path if possible
			if (type == null && !string.IsNullOrEmpty(dllPath))
			{
				FileInfo dllFile = new FileInfo(dllPath);
				if (!dllFile.Exists)
				{
					throw new Exception(String.Format("external service ref dll {0} doesn't exist", dllFile.FullName));
				}


				Assembly clientAssembly = Assembly.LoadFrom(dllFile.FullName);

				if (clientAssembly == null)
					throw new Exception(String.Format("client dll not found {0}", dllPath));
				//loads all types from assembly inside fullname2type dictionary so we can pick it up later on
				type = TypeUtilities.FindTypeByFullName(className, false);
			}


			return type;
		}

		/// <summary>
		/// Reads the proxy's public property named ClientCredentials of type ClientCredentials; a
		/// client without such a property throws.
		/// </summary>
		public static ClientCredentials GetCredentialsPropertyFromClient(Type clientType, object client)
		{
			///get 'cred' property
			PropertyInfo propCred = clientType.GetProperty("ClientCredentials", typeof(ClientCredentials));

			if (propCred == null)
				throw new Exception("Invalid client, client doesn't contain property 'ClientCredentials'");
			return (ClientCredentials)propCred.GetValue(client, null);
		}


		/// <summary>
		/// Resolves the class without a DLL path, so only types the lookup already knows are found;
		/// throws otherwise, else returns the file path of the type's assembly.
		/// </summary>
		public static string GetClientAssemblyLocation(string className)
		{
			Type clientType = GetClientType(className);

			if (clientType == null)
				throw new Exception(string.Format("The webservice client type not found: '{0}'", className));

			return clientType.Assembly.Location;
		}
	}
}
