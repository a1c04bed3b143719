/*
 * Hands out SOAP client proxies for a class name: the type is resolved through
 * ExternalServiceHelper.GetClientType, and session clients are cached per thread, so later calls
 * on that thread reuse the same proxy and its cookies.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;

namespace TorveNor.Utilities.Service
{
    internal static class WebServiceClientResolver
    {
        [ThreadStatic]
        private static Dictionary<string, Type> checkClient;
        [ThreadStatic]
        private static Dictionary<string, HttpWebClientProtocol> clients;

        private static Dictionary<string, Type> CheckClient
        {
            get
            {
                // ThreadStatic fields start null on every thread, so each thread builds its own
                // dictionary on first access.
                if (checkClient == null)
                    checkClient = new Dictionary<string, Type>();
                return checkClient;
            }
        }

        private static Dictionary<string, HttpWebClientProtocol> Clients
        {
            get
            {
                if (clients == null)
                    clients = new Dictionary<string, HttpWebClientProtocol>();
                return clients;
            }
        }

        public static HttpWebClientProtocol GetClient(string className, bool useSession, string url, string dllPath)
        {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentException("className cannot be null nor empty", "className");

            var type = ServiceLayer.Services.ExternalServiceReference.ExternalServiceHelper.GetClientType(className, dllPath);

            // Without a session, every call builds a fresh proxy with an empty cookie container.
            if (!useSession)
            {
                var client = (HttpWebClientProtocol) Activator.CreateInstance(type);
                client.CookieContainer = new System.Net.CookieContainer();
                client.Url = url;
                return client;
            }

            // A cached proxy is rebuilt when the resolved type changes; otherwise it is returned
            // as is, keeping the Url it was built with even if a different url is passed.
            if (!CheckClient.ContainsKey(className) ||
                CheckClient[className] != type)
            {
                var client = (HttpWebClientProtocol) Activator.CreateInstance(type);
                client.CookieContainer = new System.Net.CookieContainer();
                client.Url = url;
                Clients[className] = client;
                CheckClient[className] = type;
            }
            return Clients[className];
        }
    }
}
