/*
 * Repository-server user context for SSO. Built on the client side, it encrypts the current user's
 * email and the service host into AuthenticationData. On the repository server, GetAccount checks
 * the caller's IP against the allowed clients and decrypts the token with that client's key. It
 * then asks the client's SSO service, using a RepositoryClientSSOUserContext with the same token,
 * to confirm an active session. If that succeeds, it finds or creates a local account. The
 * resolved account is cached on the instance.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Decisions.DesignerRepository;
using Decisions.DesignerRepository.Client.Service;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A user context class used when the repository server is trying to connect to the client SSO Service
    /// </summary>
    [Serializable]
    [DataContract]
    [Design.ConfigurationStorage.Attributes.Writable]
    public class RepositoryServerSSOUserContext : AbstractUserContext
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public RepositoryServerSSOUserContext()
        { }

        /// <summary>
        /// This constructor takes the current user context and encrypts it to create the AuthenticationData
        /// </summary>
        /// <param name="currentContext"></param>
        public RepositoryServerSSOUserContext(AbstractUserContext currentContext)
        {
            // The current context's account is resolved right away, so the email is fixed when the
            // object is built.
            this.AuthenticationData = EncryptAuthenticationData(currentContext);
        }

        /// <summary>
        /// Encrypted username+clientBaseURL
        /// This will be decrypted with the auth key on the repository server.
        /// </summary>
        [DataMember]
        public string AuthenticationData { get; set; }

        /// <summary>
        /// These two fields cache the result, and once both are set, later GetAccount calls skip
        /// all of the checks.
        /// </summary>
        private bool isValidContext = false;
        private Account validAccount = null;
        /// <summary>
        /// Get the account associated with this user context
        /// </summary>
        /// <returns>The account</returns>
        public override Account GetAccount()
        {
            // Validation runs again whenever no valid account is cached, including after an
            // earlier call that returned null.
            if (!isValidContext || this.validAccount == null)
            {
                var curSettings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
                string callerIp = UserContextHolder.GetCallerIpAddress();
                log.Debug($"{callerIp} is trying to connecting to this server");
                // An empty allowed-client list rejects every caller. Otherwise, the caller's IP
                // must exactly match one entry's ClientIPAddress.
                if (curSettings.AllowedClients.IsEmpty() || !curSettings.AllowedClients.Any(s => s.ClientIPAddress == callerIp))
                {
                    throw new Exception($"Your IP address '{callerIp}' is not allowed to connect to repository server");
                }

                // This entry cannot be null because the check above proved that a match exists,
                // and the first match is the one used.
                var temp = curSettings.AllowedClients.Where(s => s.ClientIPAddress == callerIp).FirstOrDefault();
                // The client's portal URL is required because the session check calls back to it.
                if (String.IsNullOrEmpty(temp.ClientPortalBaseURL))
                {
                    throw new Exception($"{callerIp} does not have Client Portal Base Url configured");

                }
                // When the proxy is off or the token is missing, the IP checks still apply, but
                // the method falls through and returns the cached account, which is null at this
                // point.
                if (curSettings.UseSSOAuthenticationProxy && AuthenticationData != null)
                {
                    string decryptedAuthData = null;

                    try
                    {
                        var encryptionHelper = new EncryptionHelper(EncryptionScheme.Probabilistic);
                        encryptionHelper.Encoding = Encoding.UTF8;
                        // The key comes from the matched client entry, not from the global
                        // setting, so each client must encrypt with the key configured for its IP
                        // here.
                        byte[] key = Encoding.ASCII.GetBytes(temp.AuthenticationKey);
                        byte[] data = Convert.FromBase64String(AuthenticationData);

                        decryptedAuthData = encryptionHelper.DecryptString(key, data, SymetricalCryptographyTypes.DES);
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Error while decrypting the authData, possibly AuthKey is incorrect");
                        // The decryption error is logged and then rethrown unchanged.
                        throw;
                    }

                    // Only the user part of user||host is used. A plaintext with no non-empty
                    // parts throws here.
                    var userName = decryptedAuthData.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0];

                    log.Debug($"'{userName}' from {callerIp} is trying to connecting to this server");

                    var client = new RepositoryClientSSOServiceClient(temp.ClientPortalBaseURL);
                    RepositoryAccount repoAccount = null;
                    try
                    {
                        // The same encrypted token is sent back to the client, and the client
                        // decrypts it with its own key and checks for a live session, as shown in
                        // RepositoryClientSSOUserContext.
                        repoAccount = client.GetActiveSessionAccount(new RepositoryClientSSOUserContext(AuthenticationData));

                    }
                    catch (Exception e)
                    {
                        // Transport or service errors are wrapped, and the client URL is added to
                        // the message.
                        throw new Exception($"Exception getting Active Session Account from '{temp.ClientPortalBaseURL}'", e);
                    }

                    // A null reply means the client found no valid session for this user.
                    if (repoAccount == null)
                    {
                        throw new Exception($"{userName} does not have valid active session on client.");
                    }

                    // The email decrypted on this server is the lookup key, while the fields of a
                    // new account come from the client's reply.
                    Account theAccount = AccountService.GetByEmail(userName);

                    if (theAccount == null)
                    {
                        // An unknown user is created on first sign-in as a person account with
                        // RepositorySSO authentication, using a system context.
                        theAccount = new Account();
                        theAccount.EmailAddress = repoAccount.EmailAddress;
                        theAccount.FirstName = repoAccount.FirstName;
                        theAccount.LastName = repoAccount.LastName;
                        theAccount.AuthenticationType = UserAuthenticationType.RepositorySSO;
                        theAccount.UserType = AccountType.Person;
                        AccountService.AddNewAccount(new SystemUserContext(), theAccount);
                        // The new account is added to the repository users group. This happens
                        // only when the account is created, not for existing accounts.
                        AccountService.Instance.AddAccountToGroups(new SystemUserContext(), theAccount.AccountID, new string[] { ServiceRepositoryConstants.REPOSITORY_USERS_ID });
                    }

                    log.Debug($"{userName} from {callerIp} is connecting to this server");

                    // The flag and the account are set together, so later calls return the cached
                    // account directly.
                    this.isValidContext = true;
                    return this.validAccount = theAccount;
                }
            }
            return this.validAccount;
        }

        /// <summary>
        /// Runs on the side that builds the context and uses its own settings, not the
        /// allowed-client entries.
        /// </summary>
        private string EncryptAuthenticationData(AbstractUserContext context)
        {
            var curSettings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
            // The empty-key check applies only when the proxy is on.
            if (curSettings.UseSSOAuthenticationProxy && string.IsNullOrEmpty(curSettings.AuthenticationKey))
            {
                throw new Exception("Authentication Key cannot be empty to use Repository SSO Authentication.");
            }

            var uri = new UriBuilder(curSettings.ServiceLocation);
            // Only the host part of ServiceLocation is embedded, without scheme, port or path.
            var callerBaseUrl = uri.Host;

            byte[] key = Encoding.ASCII.GetBytes(curSettings.AuthenticationKey);
            var encryptionHelper = new EncryptionHelper(EncryptionScheme.Probabilistic);
            encryptionHelper.Encoding = Encoding.UTF8;
            // The plaintext is the current account's email, two pipe characters and the host. It
            // is DES-encrypted and Base64-encoded, which matches the decoding in GetAccount on
            // both sides.
            return Convert.ToBase64String(encryptionHelper.EncryptString(key, $"{context.GetAccount().EmailAddress}||{callerBaseUrl}", SymetricalCryptographyTypes.DES));
        }

        /// <summary>
        /// A single static log is shared by all instances.
        /// </summary>
        private static Log log = new Log("RepositoryServerSSOUserContext");
    }
}
