/*
 * Client for a local configuration service reached over a WCF named pipe. Each static method opens
 * a channel to the same endpoint under one shared lock, makes a single call, then closes or aborts
 * the channel in a finally block. GetServerConfiguration alone keeps its result in a static cache.
 * The other calls go to the service every time. Because every call takes the same lock, at most
 * one call to the service runs at a time in this process.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ZalvoVia.Security.ServerConfiguration
{
    /// <summary>
    /// The contract name defaults to the interface name and each operation name to its method name.
    /// Both must match what the service exposes.
    /// </summary>
    [ServiceContract]
    interface IServerConfigurationService
    {
        [OperationContract]
        ServerConfiguration GetConfiguration();
        [OperationContract]
        bool CheckAccountIsInstanceUser(string userEmail);
        [OperationContract]
        string[] GetRunningUserInstances(string userEmail);
        [OperationContract]
        TorveNor.ServiceLayer.Services.ServerManagement.Server GetServerHostingInstance(string instanceName);

        [OperationContract]
        string CreateSecuredUserContextKey(string emailAddress, string instanceName);
    }

    public class ServerConfigurationClient
    {
        /// <summary>
        /// Built lazily by GetFactory and shared by every call. CreateChannel is called on it for
        /// each request.
        /// </summary>
        private static IChannelFactory<IServerConfigurationService> factory;
        /// <summary>
        /// Null means no configuration is cached yet; the next GetServerConfiguration call then
        /// contacts the service.
        /// </summary>
        private static ServerConfiguration serverConfig = null;
        private static object serverConfigLock = new object();

        public static ServerConfiguration GetServerConfiguration()
        {
            return GetServerConfiguration(false);
        }

        public static ServerConfiguration GetServerConfiguration(bool ignoreCache, bool throwIfError = true)
        {
            // Fast path without the lock. Once a configuration is cached, ordinary calls never
            // contend for serverConfigLock.
            if (!ignoreCache && serverConfig != null)
                return serverConfig;

            lock (serverConfigLock)
            {
                // The cache is cleared inside the lock, so a forced reload cannot interleave with
                // another thread filling it.
                if (ignoreCache)
                    serverConfig = null;
                // Checked again under the lock, so a thread that waited while another thread
                // loaded the configuration reuses that result.
                if (serverConfig == null)
                {
                    // Create the service instance and get the data  
                    IServerConfigurationService srv = GetFactory().CreateChannel(new EndpointAddress("net.pipe://localhost/decisions/ServiceConfiguration"));
                    try
                    {
                        serverConfig = srv.GetConfiguration();
                    }
                    catch (EndpointNotFoundException e)
                    {
                        // With throwIfError false, a missing endpoint leaves the cache null and
                        // the method returns null. For example, GetServerConfiguration(true,
                        // false) with the service down yields null, and the next call tries the
                        // service again. Other exceptions propagate in both modes.
                        if (throwIfError)
                            throw new Exception("Unable to connect to Service Host Manager", e);
                    }
                    finally
                    {
                        // Runs whether or not the call succeeded, so each channel is released
                        // exactly once.
                        HandleProxyState(srv);
                    }

                    // A null reply is not cached. With throwIfError true it raises an exception;
                    // otherwise the caller gets null.
                    if (serverConfig == null && throwIfError)
                        throw new Exception("GetServerConfiguration api returned null");
                }
                return serverConfig;
            }
        }

        /// <summary>
        /// Takes no lock. The next GetServerConfiguration call sees null and reloads.
        /// </summary>
        public static void ClearServerConfigurationCache()
        {
            serverConfig = null;
        }

        /// <summary>
        /// Not cached: every call asks the service.
        /// </summary>
        public static bool CheckAccountIsInstanceUser(string userEmail)
        {
            lock (serverConfigLock)
            {
                // Create the service instance and get the data  
                IServerConfigurationService srv = GetFactory().CreateChannel(new EndpointAddress("net.pipe://localhost/decisions/ServiceConfiguration"));
                try
                {
                    return srv.CheckAccountIsInstanceUser(userEmail);
                }
                catch (EndpointNotFoundException e)
                {
                    // Only a missing endpoint is wrapped. Other communication errors reach the
                    // caller unchanged, after the finally block has released the channel.
                    throw new Exception("Unable to connect to Service Host Manager", e);
                }
                finally
                {
                    HandleProxyState(srv);
                }
            }
        }

        public static string[] GetRunningUserInstances(string userEmail)
        {
            lock (serverConfigLock)
            {
                // Create the service instance and get the data  
                IServerConfigurationService srv = GetFactory().CreateChannel(new EndpointAddress("net.pipe://localhost/decisions/ServiceConfiguration"));
                try
                {
                    return srv.GetRunningUserInstances(userEmail);
                }
                catch (EndpointNotFoundException e)
                {
                    throw new Exception("Unable to connect to Service Host Manager", e);
                }
                finally
                {
                    HandleProxyState(srv);
                }
            }
        }

        /// <summary>
        /// The Server type comes from the service layer, and the call follows the same pattern as
        /// the methods above.
        /// </summary>
        public static TorveNor.ServiceLayer.Services.ServerManagement.Server GetServerHostingInstance(string instanceName)
        {
            lock (serverConfigLock)
            {
                // Create the service instance and get the data  
                IServerConfigurationService srv = GetFactory().CreateChannel(new EndpointAddress("net.pipe://localhost/decisions/ServiceConfiguration"));
                try
                {
                    return srv.GetServerHostingInstance(instanceName);
                }
                catch (EndpointNotFoundException e)
                {
                    throw new Exception("Unable to connect to Service Host Manager", e);
                }
                finally
                {
                    HandleProxyState(srv);
                }
            }
        }

        public static string CreateSecuredUserContextKey(string emailAddress, string instanceName)
        {
            lock (serverConfigLock)
            {
                // Same endpoint as the other calls. The key is produced by the service, and this
                // method returns it as received.
                IServerConfigurationService srv = GetFactory().CreateChannel(new EndpointAddress("net.pipe://localhost/decisions/ServiceConfiguration"));
                try
                {
                    return srv.CreateSecuredUserContextKey(emailAddress, instanceName);
                }
                catch (EndpointNotFoundException)
                {
                    throw new Exception("Unable to connect to Service Host Manager");
                }
                finally
                {
                    HandleProxyState(srv);
                }
            }
        }

        /// <summary>
        /// Every caller invokes this while holding serverConfigLock, so the factory is created only
        /// once.
        /// </summary>
        private static IChannelFactory<IServerConfigurationService> GetFactory()
        {
            if (factory == null)
                factory = new ChannelFactory<IServerConfigurationService>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None));
            return factory;
        }

        private static void HandleProxyState(IServerConfigurationService proxy)
        {
            // Proxies returned by CreateChannel implement ICommunicationObject, so this cast holds
            // for every channel made here.
            ICommunicationObject channel = (ICommunicationObject)proxy;
            // A faulted channel cannot be closed cleanly, so it is aborted instead.
            if (channel.State == CommunicationState.Faulted)
            {
                try { channel.Abort(); }
                catch (Exception) { }
            }
            else
            {
                // Close waits up to 5 seconds. Errors are swallowed so that cleanup in a finally
                // block never replaces the caller's result or original exception.
                try { channel.Close(TimeSpan.FromSeconds(5d)); }
                catch (Exception) { }
            }
        }
    }
}
