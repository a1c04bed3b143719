/*
 * Static gateway that runs control-instance operations through a REST client. Each method checks
 * its required arguments, then hands an anonymous delegate to InvokeProxy or GetFromProxy. The
 * delegate calls the matching client method, in most cases with a new SystemUserContext. Both
 * helpers build a fresh client per call from the portal base URL and default instance name in
 * Settings and log any exception. Because throwIfError defaults to true and no caller here
 * overrides it, they then rethrow it. GetFromProxy returns default(T) when no call is made.
 */
using TorveNor.ServiceLayer.Services.ServerManagement.Servers;
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using System.Security.Principal;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Communication
{
    public static class ControlInstanceCommunicationProxy
    {
        /// <summary>
        /// Shared logger that both helpers use to record a failed call before it is rethrown.
        /// </summary>
        private static Log log = new Log(typeof(ControlInstanceCommunicationProxy));

        /// <summary>
        /// Delegate shapes for the two helpers: one for calls with no result, and one returning a
        /// value of type T.
        /// </summary>
        private delegate void InvokeProxyMethodDelegateDelegate(IControlInstanceCommunicationService proxy);

        private delegate T InvokeProxyMethodWithAnyReturnDelegate<T>(IControlInstanceCommunicationService proxy);

        private static IChannelFactory<IControlInstanceCommunicationService> controlInstanceFactory;

        /// <summary>
        /// Rejects a null event before any client is built; the event is then sent under a system
        /// user context.
        /// </summary>
        internal static void SendEvent(DataPair eventData)
        {
            if (eventData == null)
                throw new ArgumentNullException("eventData");

            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.SendEvent(new SystemUserContext(), eventData);
            });
        }

        public static InstanceParameters GetInstanceParameters(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
                throw new ArgumentNullException("instanceName");

            return GetFromProxy<InstanceParameters>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.GetInstanceParameters(new SystemUserContext(), instanceName);
                    }
                );
        }

        public static void SetUserInstanceStatus(string instanceId, InstanceStatus status, string message)
        {
            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.SetUserInstanceStatus(new SystemUserContext(), instanceId, status, message);
            });
        }

        internal static string[] GetUserInstanceModules(string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new ArgumentNullException("instanceId");

            return GetFromProxy<string[]>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.GetUserInstanceModules(new SystemUserContext(), instanceId);
                    }
                );
        }

        internal static bool CheckAccountExistsByEmail(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
                throw new ArgumentNullException("emailAddress");

            return GetFromProxy<bool>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.CheckAccountExistsByEmail(new SystemUserContext(), emailAddress);
                    }
                );
        }

        /// <summary>
        /// Empty data counts as missing here, so an empty array raises ArgumentNullException just
        /// as null would; options must also be present.
        /// </summary>
        internal static void SyncObject(byte[] data, SyncOptions options)
        {
            if (TorveNor.Utilities.ArrayUtilities.IsEmpty(data))
                throw new ArgumentNullException("data");
            if (options == null)
                throw new ArgumentNullException("options");

            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.SyncObject(new SystemUserContext(), data, options);
            });
        }

        public static void RestartUserInstance(string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new ArgumentNullException("instanceId");

            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.RestartUserInstance(new SystemUserContext(), instanceId);
            });
        }

        /// <summary>
        /// moduleName is validated before instanceId, so when both are empty the exception names
        /// moduleName.
        /// </summary>
        public static void AssignModuleToUserInstance(string instanceId, string moduleName)
        {
            if (string.IsNullOrEmpty(moduleName))
                throw new ArgumentNullException("moduleName");
            if (string.IsNullOrEmpty(instanceId))
                throw new ArgumentNullException("instanceId");

            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.AssignModuleToUserInstance(new SystemUserContext(), instanceId, moduleName);
            });
        }

        public static byte[] GetCoreCIData()
        {
            return GetFromProxy<byte[]>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.GetCoreCIData(new SystemUserContext());
                    }
                );
        }

        public static string[] GetAllApplications()
        {
            return GetFromProxy<string[]>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.GetAllApplications(new SystemUserContext());
                    }
                );
        }

        public static string[] GetExistingApplications(string folderID)
        {
            return GetFromProxy<string[]>
                (
                    delegate(IControlInstanceCommunicationService proxy)
                    {
                        return proxy.GetExistingApplications(new SystemUserContext(), folderID);
                    }
                );
        }

        // This function requires a userContext because you could be generating
        // a wsdl that has a non-system user context.
        public static void SetContractApplications(AbstractUserContext userContext, string folderID, string[] appNames)
        {
            if (string.IsNullOrEmpty(folderID))
                throw new ArgumentNullException("folderID");

            InvokeProxy(delegate(IControlInstanceCommunicationService proxy)
            {
                proxy.SetContractApplications(userContext, folderID, appNames);
            });
        }

        /// <summary>
        /// Runs a call that returns nothing. With throwIfError true, the exception is logged and
        /// then rethrown by the bare throw with its original stack trace. With false, it is logged
        /// and the call ends quietly.
        /// </summary>
        private static void InvokeProxy(InvokeProxyMethodDelegateDelegate invoke, bool throwIfError = true)
        {
            // A new client is created for each invocation; nothing is kept between calls.
            IControlInstanceCommunicationService proxy = GetLocalControlInstanceProxy();
            if (proxy != null)
            {
                try
                {
                    invoke(proxy);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error calling local control instance API");
                    if (throwIfError)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Value-returning counterpart of InvokeProxy. retVal starts at default(T), so if the proxy
        /// is null or an error is swallowed, the caller gets null for arrays and objects and false
        /// for bool. In that case CheckAccountExistsByEmail would report that no account exists.
        /// </summary>
        private static T GetFromProxy<T>(InvokeProxyMethodWithAnyReturnDelegate<T> invoke, bool throwIfError = true)
        {
            IControlInstanceCommunicationService proxy = GetLocalControlInstanceProxy();
            T retVal = default(T);
            if (proxy != null)
            {
                try
                {
                    retVal = invoke(proxy);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error calling local control instance API");
                    if (throwIfError)
                    {
                        throw;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The address is the portal base URL, a slash and the default instance name; with base P
        /// and name I, the client receives P/I and passes it to its base class.
        /// </summary>
        private static IControlInstanceCommunicationService GetLocalControlInstanceProxy()
        {
            return new ControlInstanceCommunicationServiceClient(Settings.GetSettings().PortalBaseUrl + "/" + Settings.GetSettings().DefaultInstanceName);
        }
    }
}
