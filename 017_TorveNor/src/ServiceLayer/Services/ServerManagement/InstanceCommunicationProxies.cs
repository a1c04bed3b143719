/*
 * Carries account data and administrative commands between the Control instance and user instances
 * over WCF. AccountInfo and AccountSync are the data contracts: AccountInfo copies an Account's
 * fields into a fresh object for sending and copies them back onto a local Account on receipt, and
 * AccountSync tags the copy with the kind of change. The static InstanceCommunicationProxies class
 * opens one channel per call from a lazily built, cached channel factory and invokes a single
 * remote operation. It logs any error and always closes or aborts the channel in a finally block.
 * Calls to user instances are addressed by server address and instance name; calls to the Control
 * instance go to localhost.
 */
using System;
using TorveNor.ServiceLayer.Services.Accounts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Cryptography;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Statistics;

////// this file contains wcf proxy classes and related data contract classes
////// that are used for communications
      
namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Copies an account for transfer; the password hash travels in its own member rather than
    /// inside Account.
    /// </summary>
    [DataContract]
    public class AccountInfo
    {
        [DataMember]
        public Account Account { get; set; }

        [DataMember]
        public byte[] PasswordHash { get; set; }

        [DataMember]
        public bool IsInstanceAdmin { get; set; }

        /// <summary>
        /// Leaves Account null, so UpdateAccount and UpdateLoginInfo throw until Account is
        /// assigned, for example when the contract is deserialized.
        /// </summary>
        public AccountInfo() 
        { 
        
        }
        
        public AccountInfo(Account account)
        {
            if (account == null) 
                throw new ArgumentNullException("account");
            
            SetAccount(account);
        }

        /// <summary>
        /// Builds a new Account holding only the listed fields instead of sending the caller's
        /// object, so any field not copied here stays at its default in the transferred copy.
        /// </summary>
        private void SetAccount(Account account)
        {
            Account = new Account();
            Account.AccountID = account.AccountID;
            Account.EntityName = account.EntityName;
            Account.EntityDescription = account.EntityDescription;
            Account.EmailAddress = account.EmailAddress;
            Account.LastUSN = account.LastUSN;
            Account.State = account.State;
            Account.UserType = account.UserType;
            Account.NumberOfAttempts = account.NumberOfAttempts;
            Account.LastPasswordResetDate = account.LastPasswordResetDate;
            Account.AuthenticationType = account.AuthenticationType;
            Account.FirstName = account.FirstName;
            Account.MiddleInitial = account.MiddleInitial;
            Account.LastName = account.LastName;
            Account.JobTitle = account.JobTitle;
            Account.FirstLoginDate = account.FirstLoginDate;
            Account.LastLoginDate = account.LastLoginDate;
            // The hash goes to this object's PasswordHash, not to the copied Account.
            PasswordHash = account.PasswordHash;
            Account.EmployeeID = account.EmployeeID;
            Account.Department = account.Department;
            Account.JobTitle = account.JobTitle;
            Account.Company = account.Company;
            Account.IsActive = account.IsActive;
        }

        /// <summary>
        /// Applies the received values to a local account, reversing what SetAccount does.
        /// </summary>
        public void UpdateAccount(Account account)
        {
            if (this.Account == null)
                throw new Exception("Account property must be set");

            // An account that already has an ID keeps it; only a null ID is filled from the
            // received copy.
            if (account.AccountID == null) account.AccountID = this.Account.AccountID;
            account.EntityName = this.Account.EntityName;
            account.EntityDescription = this.Account.EntityDescription;
            account.EmailAddress = this.Account.EmailAddress;
            account.LastUSN = this.Account.LastUSN;
            account.State = this.Account.State;
            account.UserType = this.Account.UserType;
            account.NumberOfAttempts = this.Account.NumberOfAttempts;
            account.LastPasswordResetDate = this.Account.LastPasswordResetDate;
            account.AuthenticationType = this.Account.AuthenticationType;
            account.IsActive = this.Account.IsActive;
            account.FirstName = this.Account.FirstName;
            account.MiddleInitial = this.Account.MiddleInitial;
            account.LastName = this.Account.LastName;
            account.LastLoginDate = this.Account.LastLoginDate;
            account.FirstLoginDate = this.Account.FirstLoginDate;
            account.EmployeeID = this.Account.EmployeeID;
            account.Department = this.Account.Department;
            account.JobTitle = this.Account.JobTitle;
            account.Company = this.Account.Company;

            // The hash is applied through SetPasswordHash rather than through a property
            // assignment.
            account.SetPasswordHash(this.PasswordHash);
        }

        /// <summary>
        /// Copies only the login dates onto the local account and records a login history entry.
        /// The account itself is not stored here, so saving it is left to the caller.
        /// </summary>
        public void UpdateLoginInfo(Account account)
        {
            if (this.Account == null)
                throw new Exception("Account property must be set");

            // A first-login date already set locally is kept; only the unset DateTime default is
            // replaced by the received value.
            if (account.FirstLoginDate == default(DateTime))
                account.FirstLoginDate = this.Account.FirstLoginDate;

            account.LastLoginDate = this.Account.LastLoginDate;

            var orm = new TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Accounts.LoginHistory>();
            var loginHistory = new TorveNor.ServiceLayer.Services.Accounts.LoginHistory();
            // Each call stores a new history row under a fresh GUID, so repeated calls for one
            // login add repeated rows. The recorded login date is this machine's local time at
            // storage, not the received LastLoginDate.
            loginHistory.Id = Guid.NewGuid().ToString();
            loginHistory.AccountId = this.Account.AccountID;
            loginHistory.AccountEmailAddress = this.Account.EmailAddress;
            loginHistory.AccountUserIdentifier = this.Account.UserIdentifier;
            loginHistory.LoginDate = System.DateTime.Now;
            orm.Store(loginHistory);
        }
    }

    /// <summary>
    /// Tells the receiving side which kind of change an AccountSync represents.
    /// </summary>
    public enum AccountSyncType
    { 
        Update,
        Remove,
        Add,
        Login
    }

    [DataContract]
    public class AccountSync : AccountInfo
    {
        [DataMember]
        public AccountSyncType TypeOfSync {  get; set; }

        public AccountSync(Account account) 
            : base(account) 
        { 

        }

        public AccountSync()
        { 
            
        }
    }

    /// <summary>
    /// Static gateway for WCF calls between instances. Every operation creates its own channel and
    /// closes it before returning, while the two channel factories are built once and shared for
    /// the life of the process.
    /// </summary>
    public static class InstanceCommunicationProxies
    {
        /// <summary>
        /// Created on first use by GetUserInstanceFactory and GetControlInstanceFactory.
        /// </summary>
        private static IChannelFactory<IUserInstanceCommunication> userInstanceFactory;
        private static IChannelFactory<IControlInstanceCommunication> controlInstanceFactory;
        private static Log log = new Log(typeof(InstanceCommunicationProxies));

        #region commands called on user instance and implemented on Control instance
        public static void SyncUserInstanceAccounts(ServerInstance serverInstance, AccountSync[] accounts)
        {
            // Server and instance must both be set, because the endpoint URL is built from
            // Server.DefaultAddress and Instance.EntityName.
            if (serverInstance == null || serverInstance.Instance == null || serverInstance.Server == null)
                throw new ArgumentException("server instance is invalid", "serverInstance");

            // An empty batch returns before any channel is opened.
            if (accounts.IsEmpty()) return;

            var proxy = GetUserInstanceProxy(serverInstance.Instance.EntityName, serverInstance.Server.DefaultAddress);
            try
            {
                proxy.SyncAccounts(accounts);
            }
            catch (Exception ex)
            {
                // Unlike the other operations, a failure here is only logged and not rethrown, so
                // the caller is not told that the sync did not reach the instance.
                log.LogError(null, ex, String.Format("error calling Sync api on instance '{0}'", serverInstance.Instance.EntityName));
                
            }
            finally
            {
                // Runs after the result or exception is produced, so the channel is released on
                // every path.
                CloseProxy((ICommunicationObject)proxy);
            }
        }
        public static ClientStatistic[] GetUserInstanceClientStats(ServerInstance serverInstance)
        {
            if (serverInstance == null || serverInstance.Instance == null || serverInstance.Server == null)
                throw new ArgumentException("server instance is invalid", "serverInstance");

            var proxy = GetUserInstanceProxy(serverInstance.Instance.EntityName, serverInstance.Server.DefaultAddress);
            try
            {
                // Fetches the instance's client statistics; failures are logged with the instance
                // name and rethrown.
                return proxy.LoadAllClientStatistics();
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, String.Format("error calling GetUserInstanceClientStats api on instance '{0}'", serverInstance.Instance.EntityName));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }
        public static void ManageUserInstanceStatisticalTracking(ServerInstance serverInstance, bool trackStat)
        {
            if (serverInstance == null || serverInstance.Instance == null || serverInstance.Server == null)
                throw new ArgumentException("server instance is invalid", "serverInstance");

            var proxy = GetUserInstanceProxy(serverInstance.Instance.EntityName, serverInstance.Server.DefaultAddress);
            try
            {
                // Turns statistical tracking on the user instance on or off according to
                // trackStat.
                proxy.ManageStatisticalTracking(trackStat);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, String.Format("error calling ManageUserInstanceStatisticalTracking api on instance '{0}'", serverInstance.Instance.EntityName));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static void ManageUserInstanceClustering(ServerInstance serverInstance, bool enableCluster)
        {
            if (serverInstance == null || serverInstance.Instance == null || serverInstance.Server == null)
                throw new ArgumentException("server instance is invalid", "serverInstance");

            var proxy = GetUserInstanceProxy(serverInstance.Instance.EntityName, serverInstance.Server.DefaultAddress);
            try
            {
                // Enables or disables clustering on the user instance according to enableCluster.
                proxy.ManageClustering(enableCluster);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, String.Format("error calling ManageUserInstanceClustering api on instance '{0}'", serverInstance.InstanceName));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        #endregion

        #region commands called on Control instance and implemented on User instance

        public static AccountInfo[] GetAccountsForCurrentInstance()
        {
            if (Settings.InstanceSettings == null)
                throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            var proxy = GetControlInstanceProxy();
            try
            {
                // Asks the Control instance for the accounts that belong to this instance,
                // identified by InstanceSettings.InstanceId.
                return proxy.GetAccountsForInstance(Settings.InstanceSettings.InstanceId);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling GetInstanceAccounts api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static string[] GetModulesForCurrentInstance()
        {
            if (Settings.InstanceSettings == null)
                throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            var proxy = GetControlInstanceProxy();
            try
            {
                // Returns the module names that the Control instance lists for this instance.
                return proxy.GetModulesForInstance(Settings.InstanceSettings.InstanceId);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, string.Format("error calling GetModulesForInstance api on Control instance for instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static void SyncControlInstanceAccounts(AccountSync[] accountSyncs)
        {
            // A null array is rejected, but an empty one is still sent.
            if (accountSyncs == null)
                throw new ArgumentNullException("accountSyncs");

            if (Settings.InstanceSettings == null)
                throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            var proxy = GetControlInstanceProxy();
            try
            {
                // The instance ID tells the Control instance which user instance the changes come
                // from.
                proxy.SyncAccounts(Settings.InstanceSettings.InstanceId, accountSyncs);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling Sync api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static void UpdateServerInstanceStatus(InstanceStatus status)
        {
            if (Settings.InstanceSettings == null)
                throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            var proxy = GetControlInstanceProxy();
            try
            {
                // Sends this server's name from Settings.GetSettings() together with the instance
                // ID, so the status is identified by both the server and the instance.
                proxy.UpdateServerInstanceStatus(Settings.GetSettings().ServerName, Settings.InstanceSettings.InstanceId, status);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling Sync api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static bool CheckAccountExistsByEmailInControl(string emailAddress)
        {
            if (Settings.InstanceSettings == null)
                throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            var proxy = GetControlInstanceProxy();

            try
            {
                // Returns whether the Control instance reports an account with this email address.
                return proxy.AccountExistsByEmail(emailAddress);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling CheckAccountExistsByEmail api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        #endregion

        /// <summary>
        /// Releases a channel without letting a failed release throw. Calling Close on a faulted
        /// WCF channel throws, so a faulted channel is aborted instead. Errors from Abort or Close
        /// are logged and swallowed, so when this runs from a finally block it does not replace the
        /// operation's result or its original exception.
        /// </summary>
        private static void CloseProxy(ICommunicationObject proxy)
        {
            if (proxy == null)
                throw new ArgumentNullException("proxy");

            if (proxy.State == CommunicationState.Faulted)
            {
                try
                {
                    proxy.Abort();
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, "error aborting faulted proxy");
                }
            }
            else
            {
                try
                {
                    proxy.Close();
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, "error closing proxy");
                }
            }
        }

        /// <summary>
        /// Creates a new channel for each call from the shared factory. The serverName argument
        /// receives the server's DefaultAddress and becomes the host part of the URL.
        /// </summary>
        private static IUserInstanceCommunication GetUserInstanceProxy(string instanceName, string serverName)
        {
            var url = GetInstanceCommunicationUrl(instanceName, serverName);

            log.LogDebug(null, "creating proxy '{0}'", url);

            return GetUserInstanceFactory().CreateChannel(new EndpointAddress(url));
        }

        private static IControlInstanceCommunication GetControlInstanceProxy()
        {
            // Uses the default serverName "localhost", so the Control instance is always reached
            // on the same machine, under a fixed instance name.
            var url = GetInstanceCommunicationUrl("Decisions.CONTROLINSTANCE");

            log.LogDebug(null, "creating proxy '{0}'", url);

            return GetControlInstanceFactory().CreateChannel(new EndpointAddress(url));
        }

        private static IChannelFactory<IUserInstanceCommunication> GetUserInstanceFactory()
        {
            if (userInstanceFactory == null)
            {
                // MaxReceivedMessageSize is raised from the binding's 65,536-byte default to
                // int.MaxValue, so large replies such as account lists or statistics are not
                // rejected for size.
                userInstanceFactory = new ChannelFactory<IUserInstanceCommunication>(
                    new BasicHttpBinding()
                    {
                        MaxReceivedMessageSize = int.MaxValue
                    });
            }

            return userInstanceFactory;
        }
        private static IChannelFactory<IControlInstanceCommunication> GetControlInstanceFactory()
        {
            if (controlInstanceFactory == null)
            {
                // Uses the same binding settings as the user instance factory.
                controlInstanceFactory = new ChannelFactory<IControlInstanceCommunication>(
                    new BasicHttpBinding()
                    {
                        MaxReceivedMessageSize = int.MaxValue
                    });
            }

            return controlInstanceFactory;
        }

        public static string GetInstanceCommunicationUrl(string instanceName, string serverName = "localhost")
        {
            return string.Format("http://{0}/decisions/InstanceCommunication/{1}", serverName, instanceName);
        }

        /// <summary>
        /// Asks the Control instance to restart the given user instance; a null or empty ID is
        /// rejected before any channel is opened.
        /// </summary>
        public static void RestartUserInstance(string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new ArgumentNullException("instanceId");

            var proxy = GetControlInstanceProxy();
            try
            {
                proxy.RestartUserInstance(instanceId);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling RestartUserInstance api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Tells the Control instance that the given user instance has started, with the same guard
        /// and channel handling as RestartUserInstance.
        /// </summary>
        public static void NotifyUserInstanceStarted(string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new ArgumentNullException("instanceId");

            var proxy = GetControlInstanceProxy();
            try
            {
                proxy.NotifyUserInstanceStarted(instanceId);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error calling NotifyUserInstanceStarted api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }
    }
}
