/*
 * Builds the set of service endpoint definitions the host exposes, with one public field per
 * protocol holding a preset host, port, timeout and security mode. Each constructor then
 * overwrites some of these presets. The plain and secure HTTP ports come from the global settings
 * and are shared by the Web and XML endpoints. A host name, if given, is copied onto most
 * endpoints, and a base port, if given, fixes the WS, TCP and named-pipe ports. The Endpoints
 * property gathers the fields into an array and adds the optional protocols only when the settings
 * enable them.
 */
using System.Linq;
using System.ServiceModel.Channels;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    public class ProtocolSettings
    {
        /// <summary>
        /// Cache for Endpoints; it stays null until the property is first read.
        /// </summary>
        private EndPointDefinition[] endpoints;
        /// <summary>
        /// Each preset below is only a starting value. The constructors replace the HTTP and HTTPS
        /// ports from settings, so 80 and 443 survive only on endpoints the constructors leave
        /// alone.
        /// </summary>
        public BasicHTTPEndPointDefinition BasicHTTP = new BasicHTTPEndPointDefinition("localhost", 80)
        {
            ReceiveTimeout = new System.TimeSpan(0, 20, 0)
        };
        public BasicHTTPEndPointDefinition BasicHTTPs = new BasicHTTPEndPointDefinition("localhost", 443)
        {
            ReceiveTimeout = new System.TimeSpan(0, 20, 0),
            SecurityMode = BasicHttpSecurityType.Transport
        };
        public WSHTTPEndPointDefinition WSHTTP = new WSHTTPEndPointDefinition("localhost", 80) { ReceiveTimeout = new System.TimeSpan(0, 20, 0), SecurityMode = SecurityType.None };
        public WSHTTPEndPointDefinition WSHTTPs = new WSHTTPEndPointDefinition("localhost", 443) { ReceiveTimeout = new System.TimeSpan(0, 20, 0), SecurityMode = SecurityType.Transport };
        /// <summary>
        /// 11181 is kept unless a base-port constructor replaces it.
        /// </summary>
        public NetTcpEndPointDefinition NetTCP = new NetTcpEndPointDefinition("localhost", 11181) { ReceiveTimeout = new System.TimeSpan(0, 20, 0) };
        public NetNamedEndPointDefinition NetNamedPipe = new NetNamedEndPointDefinition("localhost") { ReceiveTimeout = new System.TimeSpan(0, 20, 0) };
        /// <summary>
        /// Unlike the preceding endpoints, the Web and XML ones set no receive timeout here.
        /// </summary>
        public WebHTTPBindingEndPointDefinition WebHttp = new WebHTTPBindingEndPointDefinition() { Port = 80 };
        public WebHTTPBindingEndPointDefinition WebHttps = new WebHTTPBindingEndPointDefinition() { Port = 443, SecurityMode = SecurityType.Transport };
        public XMLWebHttpEndpointDefinition XmlHttp = new XMLWebHttpEndpointDefinition() { Port = 80 };
        public XMLWebHttpEndpointDefinition XmlHttps = new XMLWebHttpEndpointDefinition() { Port = 443, SecurityMode = SecurityType.Transport };

        /// <summary>
        /// Host names keep their presets; only the ports read from settings change. Those ports are
        /// copied onto the Web and XML pairs, so all three HTTP pairs share one plain port and one
        /// secure port.
        /// </summary>
        public ProtocolSettings()
        {
            BasicHTTP.Port = Settings.GetSettings().GetHttpEndPointPort();
            BasicHTTPs.Port = Settings.GetSettings().GetHttpsEndPointPort();
            WebHttp.Port = BasicHTTP.Port;
            WebHttps.Port = BasicHTTPs.Port;
            XmlHttp.Port = BasicHTTP.Port;
            XmlHttps.Port = BasicHTTPs.Port;
        }

        /// <summary>
        /// Uses the same ports as the parameterless form and puts hostName on every endpoint except
        /// WSHTTPs and NetNamedPipe, which keep their preset host.
        /// </summary>
        public ProtocolSettings(string hostName)
        {
            BasicHTTP.Host = hostName;
            BasicHTTP.Port = Settings.GetSettings().GetHttpEndPointPort();
            BasicHTTPs.Host = hostName;
            BasicHTTPs.Port = Settings.GetSettings().GetHttpsEndPointPort();
            WebHttp.Port = BasicHTTP.Port;
            WebHttp.Host = hostName;
            WebHttps.Port = BasicHTTPs.Port;
            WebHttps.Host = hostName;
            XmlHttp.Port = BasicHTTP.Port;
            XmlHttp.Host = hostName;
            XmlHttps.Port = BasicHTTPs.Port;
            XmlHttps.Host = hostName;
            WSHTTP.Host = hostName;
            NetTCP.Host = hostName;
        }

        /// <summary>
        /// Combines the host-name assignments with ports offset from basePort. For basePort 8000,
        /// WSHTTP gets 8001, NetTCP 8002 and NetNamedPipe 8003, while WSHTTPs stays on 443 and the
        /// HTTP pairs use the settings ports.
        /// </summary>
        public ProtocolSettings(string hostName, int basePort)
        {
            BasicHTTP.Port = Settings.GetSettings().GetHttpEndPointPort();
            BasicHTTP.Host = hostName;
            BasicHTTPs.Port = Settings.GetSettings().GetHttpsEndPointPort();
            BasicHTTPs.Host = hostName;
            WebHttp.Port = BasicHTTP.Port;
            WebHttp.Host = hostName;
            WebHttps.Port = BasicHTTPs.Port;
            WebHttps.Host = hostName;
            XmlHttp.Port = BasicHTTP.Port;
            XmlHttp.Host = hostName;
            XmlHttps.Port = BasicHTTPs.Port;
            XmlHttps.Host = hostName;
            WSHTTP.Port = basePort + 1;
            WSHTTP.Host = hostName;
            NetTCP.Port = basePort + 2;
            NetTCP.Host = hostName;
            NetNamedPipe.Port = basePort + 3;
            // The chained assignment gives all four endpoints the same 20-minute TimeSpan value.
            BasicHTTP.ReceiveTimeout = WSHTTP.ReceiveTimeout = NetTCP.ReceiveTimeout = NetNamedPipe.ReceiveTimeout = new System.TimeSpan(0, 20, 0);
        }

        /// <summary>
        /// Same ports as the previous constructor but without host names, so every host keeps its
        /// preset.
        /// </summary>
        public ProtocolSettings(int basePort)
        {
            BasicHTTP.Port = Settings.GetSettings().GetHttpEndPointPort();
            BasicHTTPs.Port = Settings.GetSettings().GetHttpsEndPointPort();
            WebHttp.Port = BasicHTTP.Port;
            WebHttps.Port = BasicHTTPs.Port;
            XmlHttp.Port = BasicHTTP.Port;
            XmlHttps.Port = BasicHTTPs.Port;
            WSHTTP.Port = basePort + 1;
            NetTCP.Port = basePort + 2;
            NetNamedPipe.Port = basePort + 3;
            BasicHTTP.ReceiveTimeout = WSHTTP.ReceiveTimeout = NetTCP.ReceiveTimeout = NetNamedPipe.ReceiveTimeout = new System.TimeSpan(0, 20, 0);
        }

        /// <summary>
        /// Gets the endpoints base on settings
        /// </summary>
        public EndPointDefinition[] Endpoints
        {
            get
            {
                // The array is built on first read and cached. Later changes to the Enable flags,
                // or replacing a field with a new object, do not alter it. Changes made to the
                // same endpoint objects do show through, because the array holds references to
                // them.
                if (endpoints == null)
                {
                    // The six HTTP-family endpoints are always included, in this order, ahead of
                    // the optional ones.
                    var endpointList = new System.Collections.Generic.List<EndPointDefinition>();
                    endpointList.Add(BasicHTTP);
                    endpointList.Add(BasicHTTPs);
                    endpointList.Add(WebHttp);
                    endpointList.Add(WebHttps);
                    endpointList.Add(XmlHttp);
                    endpointList.Add(XmlHttps);

                    // The WS pair is added or skipped together under one flag.
                    if (Settings.GetSettings().EnableWSHttp)
                    {
                        endpointList.Add(WSHTTP);
                        endpointList.Add(WSHTTPs);
                    }

                    if (Settings.GetSettings().EnableNetTcp)
                    {
                        endpointList.Add(NetTCP);
                    }

                    if (Settings.GetSettings().EnableNamedPipe)
                    {
                        endpointList.Add(NetNamedPipe);
                    }

                    endpoints = endpointList.ToArray();
                }
                return endpoints;
            }
        }
    }
}
