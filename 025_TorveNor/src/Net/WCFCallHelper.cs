using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Net
{
    public class WCFCallInfo
    {
        public WCFCallInfo()
        {
        }

        /// <summary>
        /// Address to where to call, after the .svc part (e.g. http://www.url.com/Service.svc)
        /// </summary>
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Name of the method to call (must exist as a WCF service method)
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Collection of method parameter informations
        /// </summary>
        public WCFCallParameterInfo[] ParameterInfos { get; set; }

        /// <summary>
        /// Contains the Return Type of this Method call. If this is null, it assumes that the WCF service contract method of this particular call returns void/nothing, otherwise it fills
        /// up the return object using the DataContractSerializer
        /// </summary>
        public Type ReturnType { get; set; }

        /// <summary>
        /// This determines if the reply should be compressed, currently intended use on flow wait calls.
        /// Do not use with APIs returning very small data.
        /// </summary>
        public bool CompressReply { get; set; }

    }

    /// <summary>
    /// Class that contains the information and the logic to location and bind the potential resource
    /// in the Method parameters to make the proper WCF call
    /// </summary>
    public class WCFCallParameterInfo
    {
        /// <summary>
        /// Constructor for a parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="parameterType"></param>
        /// <param name="parameterValue"></param>
        public WCFCallParameterInfo(string parameterName, Type parameterType, object parameterValue)
        {
            this.ParameterName = parameterName;
            this.ParameterType = parameterType;
            this.ParameterValue = parameterValue;
        }

        public WCFCallParameterInfo()
        {
        }

        /// <summary>
        /// Name of the parameter
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// Type of the parameter
        /// </summary>
        public Type ParameterType { get; set; }

        /// <summary>
        /// Value of the parameter
        /// </summary>
        public object ParameterValue { get; set; }
    }

    public class WCFRequestWrapper
    {
        public ManualResetEvent ThreadBlocker { get; set; }
        public string RequestXML { get; set; }
        public HttpWebRequest Request { get; set; }
        public object ReturnValue { get; set; }
        public Exception Exception { get; set; }
        public bool IsError { get; set; }
        public WCFCallInfo CallInfo { get; set; }
    }

    /// <summary>
    /// Helper class which handles the request to a WCF service using basicHTTP and reply encoding.
    /// This Helper class intentionally does not use Service or DataContract attributes. 
    /// The effect of this is to short circuit XmlSerialization and RequestEncoding similar
    /// to how a Soap message would strip off the prefix length but provides the addional
    /// flexibility for constructing messages and serving the request for Microsoft's
    /// WCF implementation.
    /// </summary>
    public static class WCFCallHelper
    {
        static Log log = new Log("WCFHelper");

        private const string REPLY_COMPRESSED_FILE_NAME = "reply.dat";

        /// <summary>
        /// Makes an asynchronous HTTP POST and blocks the caller until a callback sets the event.
        /// Every path through the callbacks must call Set, or this wait never ends.
        /// </summary>
        public static object MakeWCFCall(WCFCallInfo callInfo)
        {
            ManualResetEvent threadBlocker = new ManualResetEvent(false);
            try
            {
                string requestXML = ConstructRequestXML(callInfo);

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(callInfo.ServiceUrl + "/xml/" + callInfo.MethodName);
                request.ContentType = "application/xml";
                request.Method = "POST";
                request.UseDefaultCredentials = false;

                WCFRequestWrapper wrapper = new WCFRequestWrapper();
                wrapper.Request = request;
                wrapper.ThreadBlocker = threadBlocker;
                wrapper.CallInfo = callInfo;
                wrapper.RequestXML = requestXML;

                //create callback to asynchronously get the request stream (satisfies requirement that all WCF calls should be callable asynchronously)
                IAsyncResult r = (IAsyncResult)request.BeginGetRequestStream(new AsyncCallback(GetRequestStream_Complete), wrapper);

                if (!threadBlocker.WaitOne(request.Timeout))
                {
                    request.Abort();
                    throw new CommunicationException("Unable to connect to Service Host Manager", new WebException("The operation has timed out", WebExceptionStatus.Timeout));
                }

                //See what came back from the async calls and take appropriate actions to either throw an exception or return a value based on whether there was a return type.
                if (wrapper.IsError)
                {
                    // Errors from the callbacks are stored on the wrapper and rethrown here on the
                    // calling thread.
                    throw wrapper.Exception;
                }

                if (callInfo.ReturnType != null)
                {
                    return wrapper.ReturnValue;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }
        
        //Step 1 of async call to gets the request stream and assigns it to a writer
        private static void GetRequestStream_Complete(IAsyncResult ar)
        {
            WCFRequestWrapper wrapper = ar.AsyncState as WCFRequestWrapper; 

            try
            {
                var stream = wrapper.Request.EndGetRequestStream(ar); //End the stream request operation
                var writer = new StreamWriter(stream);
                writer.Write(wrapper.RequestXML);
                writer.Flush();
                writer.Close();

                //Step 2 async call to get response now does not block calling thread while waiting for response
                IAsyncResult r = (IAsyncResult)wrapper.Request.BeginGetResponse(new AsyncCallback(GetResponse_Completed), wrapper);
            }
            catch (Exception ex)
            {
                wrapper.IsError = true;
                // Any failure while writing the request, including failure to start
                // BeginGetResponse, is reported as a connection error, and the wait is released.
                wrapper.Exception = new CommunicationException("Unable to connect to Service Host Manager", ex);
                wrapper.ThreadBlocker.Set();
            }
        }

		private static bool IsResponseFaultException(string responseString)
		{
			// A fault is detected by an exact text prefix, so the same fault with a different
			// namespace or attribute layout is not recognised as one.
			if (!string.IsNullOrEmpty(responseString) && responseString.StartsWith("<Fault xmlns=\"http://schemas.microsoft.com/ws/2005/05/envelope/none\">"))
			{
				return true;
			}

			return false;
		}

		private static Exception GetExceptionFromFault(string responseString)
		{
			string message = String.Empty;
			int errorCode = 0;

			XElement fault = XElement.Parse(responseString);

			XElement textElem = fault.Descendants().FirstOrDefault(x => x.Name.LocalName == "Text");
			if (textElem != null)
				message = textElem.Value;

			XElement errorCodeElem = fault.Descendants().FirstOrDefault(x => x.Name.LocalName == "ErrorCode");
			// Int32.Parse throws on an error code that is not numeric; in the response callback
			// that becomes a connection error.
			if (errorCodeElem != null)
				errorCode = Int32.Parse(errorCodeElem.Value);

			FrameworkFault detail = new FrameworkFault()
			{
				Message = message,
				ErrorCode = errorCode
			};
			
			return new FaultException<FrameworkFault>(detail, message);
		}

        //Step 2 of the Async WCF Call to parse the response and wrap up the logic for whether to fill up the return argument or set an exception
        private static void GetResponse_Completed(IAsyncResult ar)
        {
            WCFRequestWrapper wrapper = ar.AsyncState as WCFRequestWrapper; 

            try
            {
                HttpWebResponse response = (HttpWebResponse)wrapper.Request.EndGetResponse(ar);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream responseStream = response.GetResponseStream();
                    var responseReader = new StreamReader(responseStream);
                    var responseString = responseReader.ReadToEnd();
                    responseReader.Close();
                    responseStream.Close();
                    responseReader.Dispose();
                    responseStream.Dispose();

					// Faults arrive with status 200, so the body has to be checked before it is
					// deserialized as a result.
					if (IsResponseFaultException(responseString))
					{
						wrapper.IsError = true;
						wrapper.Exception = GetExceptionFromFault(responseString);

						wrapper.ThreadBlocker.Set();
						return;
					}

                    if (wrapper.CallInfo.ReturnType != null)
                    {
                        //set the return type when the call expects it
                        object returnObj = DeserializeObject(wrapper.CallInfo.MethodName, wrapper.CallInfo.ReturnType, responseString);
                        wrapper.ReturnValue = returnObj;
                    }
                }
                else
                {
                    wrapper.IsError = true;
                    wrapper.Exception = new CommunicationException("Status Code: " + response.StatusCode.ToString());
                }

                wrapper.ThreadBlocker.Set();
            }
            catch (Exception ex)
            {
                wrapper.Exception = new CommunicationException("Unable to connect to Service Host Manager", ex);
                wrapper.IsError = true;
                wrapper.ThreadBlocker.Set();
            }
        }

        /// <summary>
        /// Constructs the XML request string using parameter information
        /// </summary>
        private static string ConstructRequestXML(WCFCallInfo callInfo)
        {
            var stringWriter = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(callInfo.MethodName, "http://tempuri.org/");

                // ParameterInfos must not be null; pass an empty array for methods without
                // parameters.
                foreach (var param in callInfo.ParameterInfos)
                {
                    // Each parameter is written as raw XML, so it becomes an element named after
                    // the parameter in the tempuri namespace.
                    writer.WriteRaw(SerializeObject(param.ParameterName, param.ParameterType, param.ParameterValue));
                }

                writer.WriteEndElement();
            }

            return stringWriter.ToString();
        }

        /// <summary>
        /// Helper method uses DataContractSerializer and an XMlDictionaryWriter to serialize the object parameter to a string
        /// </summary>
        private static string SerializeObject(string parameterName, Type parameterType, object o)
        {
            var serializer = new DataContractSerializer(parameterType, parameterName, "http://tempuri.org/");
            var stringWriter = new StringWriter();
            var xwriter = XmlWriter.Create(stringWriter,
                new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false,
                     CheckCharacters = false
                }
                    );
            serializer.WriteObject(xwriter, o);
            xwriter.Close();
            var xml = stringWriter.ToString();

            return xml;
        }

        /// <summary>
        /// Helper method uses DataContractSerializer to read the reply content into the return type
        /// </summary>
        private static object DeserializeObject(string methodName, Type returnType, string contentString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(contentString);
            // Strips the wrapper element of the response and keeps only its inner XML. That XML is
            // expected to be an element named after the method plus "Result".
            string parsedString = doc.FirstChild.InnerXml;

            XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(Encoding.UTF8.GetBytes(parsedString), XmlDictionaryReaderQuotas.Max);
            DataContractSerializer bodySerializer = new DataContractSerializer(returnType, methodName + "Result", "http://tempuri.org/");
            var retval = bodySerializer.ReadObject(reader, true);

            return retval;
        }
    }
}
