/*
 * On a Managed server, this boot step fetches the database connect string and portal base URL from
 * a hosting configuration server and writes them into Settings. It reads the EC2 instance id from
 * the local metadata service, sends it in a SOAP GetRuntimeParameters request, checks the reply,
 * and pulls two elements from the returned XML. Both values are read before either setting
 * changes, then Settings is saved and reloaded. Each failure along the way throws and stops the
 * boot step. It runs with ordinal 10 on Unmanaged and Control hosts only.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Xml;

namespace RenroNix
{
    public class HostingGetParametersBootStep : IBootInitializable
    {
        /// <summary>
        /// Any server type other than Managed leaves Settings untouched.
        /// </summary>
        public void Initialize()
        {
            if (Settings.GetSettings().GetServerType() == ServerType.Managed)
            {
                LogConstants.BOOT_INIT.Warn("Managed Instance Starting, confirming configuration data from management server.");
                LogConstants.BOOT_INIT.Warn("Getting data from Control at: {0}", Settings.GetSettings().HostingConfigurationServerBaseURL);

                string url = Settings.GetSettings().HostingConfigurationServerBaseURL;
                // A null or empty base URL throws before any network call is made.
                if (String.IsNullOrEmpty(url))
                    throw new Exception("This instance type is set to managed hosted but there is no HostingConfigurationServerBaseURL in Settings.xml");

                // The EC2 instance id is the key the server uses to find this instance's
                // configuration.
                string hostid = GetAWSInstanceIdFromWindowsHost();
                LogConstants.BOOT_INIT.Warn("Getting configuration data for " + hostid);

                // Ensures exactly one slash between base and path: a base ending in "/" is used as
                // is, otherwise "/" is added before "API/HostingConfigurationService".
                if (!url.EndsWith("/"))
                    url += "/";
                string endpointUrl = url + "API/HostingConfigurationService";
                LogConstants.BOOT_INIT.Warn("Getting config from " + endpointUrl);
                var contents = CallWebService(endpointUrl, hostid);
                LogConstants.BOOT_INIT.Warn("Result received from Hosting Configuration Manager Server.");
                // An empty body throws here rather than failing later in XML parsing.
                if (String.IsNullOrEmpty(contents))
                    throw new Exception("Cannot get startup data from Hosting Configuration Manager Server. Please check management server logs.");

                // This marker line in the body means a login page came back instead of the SOAP
                // reply.
                if (contents.Contains("<!-- HTTP_MONITOR_CHECK_LINE - please, don't change and never remove this line -->"))
                    throw new Exception("Cannot get startup data from Hosting Configuration Manager Server. Got LOGIN Page - problem with permissions or configuration.");

                XmlDocument xmlResult = new XmlDocument();
                // LoadXml throws on a body that is not well-formed XML.
                xmlResult.LoadXml(contents);

                // Each lookup throws when its element is missing, so either both settings are
                // written or neither is.
                string connectString = GetXmlResultValue(xmlResult, "DatabaseConnectString");
                string virtualDirectory = GetXmlResultValue(xmlResult, "VirtualDirectory");
                
                LogConstants.BOOT_INIT.Warn("Using Connection from hosting configuration.");

                Settings.GetSettings().DatabaseConnectString = connectString;
                Settings.GetSettings().PortalBaseUrl = virtualDirectory;
                
                // The values are persisted first, then reloaded so later reads see the saved
                // configuration.
                Settings.SaveSettings();
                Settings.ReloadSettings();
                LogConstants.BOOT_INIT.Warn("Instance configured successfully from hosting management portal.");
            }
        }

        private string GetAWSInstanceIdFromWindowsHost()
        {
            string resultingInstanceId = null;
            // Link-local address of the EC2 instance metadata service, reachable only from inside
            // the instance.
            const string EC2_METADATA_WINDOWS_URL = "http://169.254.169.254/latest/meta-data/instance-id";

            LogConstants.BOOT_INIT.Debug("Looking up instance id using windows amazon http method.");

            // http://169.254.169.254/latest/meta-data/intsance-id is how you get ec2 meta data of the instance from a local http call
            using (WebClient wc = new WebClient())
            {
                // DownloadString throws on a network or HTTP failure; there is no catch, so off
                // EC2 this boot step fails.
                resultingInstanceId = wc.DownloadString(EC2_METADATA_WINDOWS_URL);
                LogConstants.BOOT_INIT.Debug("Instance Id {0} found and being used.", resultingInstanceId);
            }

            return resultingInstanceId;
        }
        
        private string GetXmlResultValue(XmlDocument resultXml, string elementName)
        {
            // local-name() matches the element by name whatever its namespace or prefix, anywhere
            // under the root; only the first match is used.
            var valueNode = resultXml.DocumentElement.SelectSingleNode("//*[local-name()='" + elementName + "']");
            if (valueNode == null)
            {
                throw new Exception(elementName + " could not be found in result from hosting manager. Please check logs.");
            }
            return valueNode.InnerText;
        }

        /// <summary>
        /// Builds the envelope and request, writes the body, then blocks on BeginGetResponse's wait
        /// handle, which makes the call synchronous. EndGetResponse throws a WebException on HTTP
        /// error statuses, and that exception propagates to Initialize.
        /// </summary>
        public static string CallWebService(string urlToService, string hostName)
        {
            var _url = urlToService;
            // The SOAPAction header must name the service contract's operation,
            // GetRuntimeParameters.
            var _action = "http://tempuri.org/IHostingConfigurationService/GetRuntimeParameters";

            XmlDocument soapEnvelopeXml = CreateSoapEnvelope(hostName);
            HttpWebRequest webRequest = CreateWebRequest(_url, _action);
            InsertSoapEnvelopeIntoWebRequest(soapEnvelopeXml, webRequest);

            // begin async call to web request.
            System.IAsyncResult asyncResult = webRequest.BeginGetResponse(null, null);

            // suspend this thread until call is complete.
            asyncResult.AsyncWaitHandle.WaitOne();

            // get the response from the completed web request.
            string soapResult;
            // Both response and reader are disposed; the whole body is returned as one string.
            using (WebResponse webResponse = webRequest.EndGetResponse(asyncResult))
            {
                using (StreamReader rd = new StreamReader(webResponse.GetResponseStream()))
                {
                    soapResult = rd.ReadToEnd();
                }
                return soapResult;
            }
        }

        private static HttpWebRequest CreateWebRequest(string url, string action)
        {
            // POST with text/xml content and a SOAPAction header, as a SOAP 1.1 service expects.
            HttpWebRequest webRequest = (HttpWebRequest)(HttpWebRequest.Create(url));
            webRequest.Headers.Add("SOAPAction", action);
            webRequest.ContentType = "text/xml;charset=\"utf-8\"";
            webRequest.Accept = "text/xml";
            webRequest.Method = "POST";
            return webRequest;
        }

        private static XmlDocument CreateSoapEnvelope(string hostName)
        {
            XmlDocument soapEnvelopeDocument = new XmlDocument();
            // The user parameter is sent as xsi:nil; instanceOrHostName carries the id passed in.
            soapEnvelopeDocument.LoadXml(
               @"<?xml version=""1.0"" encoding=""utf-8""?><soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><soap:Body><GetRuntimeParameters xmlns=""http://tempuri.org/""><user xsi:nil=""true"" /><instanceOrHostName>"
                + hostName +
                @"</instanceOrHostName></GetRuntimeParameters></soap:Body></soap:Envelope>");
            return soapEnvelopeDocument;
        }

        private static void InsertSoapEnvelopeIntoWebRequest(XmlDocument soapEnvelopeXml, HttpWebRequest webRequest)
        {
            // The body must be written and the stream closed before the response is requested.
            using (Stream stream = webRequest.GetRequestStream())
            {
                soapEnvelopeXml.Save(stream);
            }
        }

        public int Ordinal
        {
            get { return 10; }
        }

        /// <summary>
        /// User hosts are not listed, so this step does not run there.
        /// </summary>
        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Unmanaged,
                    InitializableHost.Control
                    
                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Hosting Control Configuration Setup"; }
        }
    }
}
