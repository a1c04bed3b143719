/*
 * Calls SOAP web services through System.Web.Services HttpWebClientProtocol proxies and reads
 * their WSDL. The WSDL readers download from a URL, wrap a byte array or take a stream. All of
 * them end in GetWSDLFromStream, which parses the document and closes the stream. InvokeMethod
 * gets a proxy from WebServiceClientResolver, applies explicit or Windows credentials, and finds
 * the method by name and optional SOAP message name. It then builds the arguments from the
 * caller's inputs and returns the return value followed by every by-ref argument. Type lookup and
 * DLL loading follow the same scheme as ExternalServiceHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Diagnostics;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public static class ExternalWebServiceHelper
    {
        private static readonly Log log = new Log("Utilities");

        /// <summary>
        /// Credentials are set on the WebClient only when given. Both the response stream and the
        /// WebClient are disposed once parsing ends.
        /// </summary>
        public static ServiceDescription GetWSDLFromURL(string wsdlUrl, Credentials credentials)
        {
            using (WebClient wc = new WebClient())
            {
                if (credentials != null)
                    wc.Credentials = new NetworkCredential(credentials.UserName, credentials.Password);

                using (Stream s = wc.OpenRead(wsdlUrl))
                {
                    return GetWSDLFromStream(s);
                }
            }
        }

        public static ServiceDescription GetWSDLFromFile(Byte[] file)
        {
            using (Stream s = new MemoryStream(file))
                return GetWSDLFromStream(s);
        }

        /// <summary>
        /// Closes the stream in every case, including a parse failure, so callers must not read it
        /// afterwards. The callers' using blocks then dispose a stream that is already closed,
        /// which Stream allows.
        /// </summary>
        public static ServiceDescription GetWSDLFromStream(Stream stream)
        {
            try
            {
                return ServiceDescription.Read(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// shareSession and dllPath are handed to WebServiceClientResolver, which supplies the
        /// proxy; a null proxy throws with the class name, the flag and the URL. inputs follows the
        /// same rule as in ExternalServiceHelper: one value per parameter that is not out, in
        /// order.
        /// </summary>
        public static object[] InvokeMethod(string url, string dllPath, string className, string methodName, string messageName, bool shareSession, object[] inputs, Credentials credentials, bool useWindowsCreds)
        {
            log.Debug("instantiating service client '{0}'", className);
            HttpWebClientProtocol client = WebServiceClientResolver.GetClient(className, shareSession, url, dllPath);
            
            if (client == null)
            {
                throw new Exception(String.Format("Could not get client {0} {1} {2}", className, shareSession, url));
            }
            if (credentials != null)
                client.Credentials = new NetworkCredential(credentials.UserName, credentials.Password);
            // Checked after the explicit credentials, so useWindowsCreds wins: the
            // NetworkCredential is discarded and the default credentials of the current security
            // context are sent instead.
            if (useWindowsCreds)
            {
                client.Credentials = null;
                client.UseDefaultCredentials = true;
            }

            // The method is looked up on the runtime type of the proxy returned by the resolver,
            // not on the type named by className.
            MethodInfo method = GetMethodInfoFromType(className, methodName, messageName, client.GetType());

            if (method == null)
                throw new Exception("method info not found");

            ParameterInfo[] methodParms = method.GetParameters();
            object[] parms = new object[methodParms.Length];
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
                    // Non-out parameters take their values from inputs in order. A ref parameter
                    // also takes its starting value from inputs, and its final value is returned
                    // in the results.
                    Object o = inputs[realParmsIndex];
                    if (o == null)
                    {
                        parms[i] = null;
                    }
                    else
                    {
                        // Values of the exact type or assignable to it pass unchanged. Other
                        // values are logged with both types' assemblies and converted with
                        // TypeUtilities.ChangeType.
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
            
            List<Object> results = new List<Object>();
            log.Debug("invoking service client method '{0}'", method.Name);
            try
            {
                Object returnValue = method.Invoke(client, parms);
                results.Add(returnValue);
                // Index 0 holds the return value, which is null for a void method, followed by
                // each by-ref parameter in declaration order. Example: for bool Find(string key,
                // out int id), inputs ["k"] gives [the bool result, id].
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
                // The argument values and declared parameter types are logged with their
                // assemblies before the rethrow, and throw keeps the original stack trace.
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

        //this CAN return null
        private static object CreateRefParameter(ParameterInfo parameter)
        {
            try
            {
                // Turns the by-ref out type (for example Int32&) into its element type and asks
                // GetDefaultValue for that type's default. Errors are wrapped with the parameter
                // name.
                Type type = parameter.ParameterType.GetElementType();
                return type.GetDefaultValue();
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Parameter {0} could not be instantiated", parameter.Name), e);
            }
        }

        /// <summary>
        /// Resolves the proxy type, loading dllPath when the type is not yet known, then applies
        /// the method and message-name matching below. A type that cannot be resolved throws.
        /// </summary>
        public static MethodInfo GetMethodInfo(string className, string methodName, string messageName, string dllPath = null)
        {
            var clType = GetClientType(className, dllPath);

            return GetMethodInfoFromType(className, methodName, messageName, clType);
        }

        /// <summary>
        /// With no message name, the first public method with that name that has no
        /// WebMethodAttribute is chosen. With a message name, the method whose WebMethodAttribute
        /// has exactly that MessageName is chosen. Example: with Add(int, int) unmarked and
        /// Add(double, double) marked MessageName = "Add1", an empty messageName picks the first
        /// and "Add1" picks the second. Both branches throw when nothing matches.
        /// </summary>
        public static MethodInfo GetMethodInfoFromType(string className, string methodName, string messageName, Type t)
        {
            if (t == null) throw new Exception("could not find type: " + className);

            MethodInfo method;
            if (String.IsNullOrEmpty(messageName))
            {
                method = t.GetMethods().Where(m => m.Name == methodName && m.GetCustomAttributes(typeof(WebMethodAttribute), false).Length == 0).FirstOrDefault();
                if (method == null)
                {
                    throw new Exception("could not find method on type [" + className + "] method name: " + methodName);
                }

            }
            else
            {

                method = t.GetMethods().Where(m => m.Name == methodName && MatchMessageName(m, messageName)).FirstOrDefault();
                if (method == null)
                {
                    throw new Exception("could not find method on type [" + className + "] method name: " + methodName + " message name : " + messageName);
                }

            }
            return method;
        }

        /// <summary>
        /// Looks the type up by full name first. Only on a miss with a non-empty dllPath is the
        /// file checked, loaded with Assembly.LoadFrom and the lookup repeated. The result stays
        /// null when the type is unknown and no path is given.
        /// </summary>
        public static Type GetClientType(string className, string dllPath = null)
        {
            Type type = TypeUtilities.FindTypeByFullName(className, false);

            //try to load it from dll path if possible
            if (type == null && !String.IsNullOrEmpty(dllPath))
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
        /// Returns false for methods without WebMethodAttribute; otherwise it makes an exact,
        /// case-sensitive comparison of MessageName.
        /// </summary>
        static Boolean MatchMessageName(MethodInfo method, string messageName)
        {
            WebMethodAttribute webMethod = method.GetCustomAttributes(typeof(WebMethodAttribute), false).Cast<WebMethodAttribute>().FirstOrDefault();
            return webMethod != null && webMethod.MessageName == messageName;
        }

        /// <summary>
        /// Uses no DLL path, so the type must already be found by TypeUtilities. Throws if it is
        /// not found, else returns the file path of its assembly.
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
