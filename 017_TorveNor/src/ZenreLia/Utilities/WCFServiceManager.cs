/*
 * Keeps one WCF ServiceHost per service contract for the process, reached through a single shared
 * instance. RegisterService builds a host from a service object, adds one endpoint per definition,
 * opens it and stores it under the contract's full name. UnRegisterService takes that same key,
 * drops the entry and closes the host.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor;
using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace ZenreLia.Utilities
{
    public sealed class WCFServiceManager
    {
        public static readonly WCFServiceManager Instance = new WCFServiceManager();
        private static readonly Log log = new Log("WCFServiceManager");
        /// <summary>
        /// Every read and write of this map takes a lock on the map itself.
        /// </summary>
        private readonly Dictionary<string, ServiceHost> hosts = new Dictionary<string, ServiceHost>();

        public static bool IsInitilizationOn
        {
            get { return false; }
            set { }
        }

        public static WCFServiceManager GetInstance()
        {
            return Instance;
        }
        internal void UnRegisterAll(bool continueOnError, bool forced = false)
        {
        }
        internal bool IsHosted(string serviceType)
        {
            return false;
        }
        /// <summary>
        /// Hosts the service instance on each end point, at the end point's url for the service's
        /// name; with continueOnError an end point that cannot be hosted is logged and left out.
        /// The host is kept under the contract's full name, which UnRegisterService takes.
        /// </summary>
        public void RegisterService(string serviceName, object instance, Type contractType, EndPointDefinition[] endPoints, bool continueOnError)
        {
            ServiceHost host = new ServiceHost(instance);
            foreach (EndPointDefinition endPoint in endPoints)
            {
                try
                {
                    // Each endpoint gets its own url, derived from the service name by its
                    // definition.
                    host.AddServiceEndpoint(contractType, endPoint.GetBinding(), endPoint.GetUrl(serviceName));
                }
                catch (Exception e)
                {
                    if (!continueOnError)
                        throw;
                    log.LogError(null, e, "end point " + endPoint.GetType().Name + " of " + serviceName + " is not hosted");
                }
            }
            // Opening comes after all endpoints are added, because a WCF host cannot take new
            // endpoints once opened; if Open throws, nothing is stored.
            host.Open();
            lock (hosts)
                hosts[contractType.FullName] = host;
        }

        public void UnRegisterService(string serviceType)
        {
            ServiceHost host;
            lock (hosts)
            {
                if (!hosts.TryGetValue(serviceType, out host))
                    return;
                hosts.Remove(serviceType);
            }
            // Close runs outside the lock so a slow shutdown does not hold up other registrations.
            host.Close();
        }
        public string GetServiceUrl(string serviceContractName, BindingType bindingType)
        {
            throw new System.NotSupportedException();
        }
    }
    
}
