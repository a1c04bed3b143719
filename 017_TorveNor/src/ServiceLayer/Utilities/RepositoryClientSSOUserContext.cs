/*
 * Client-side user context for calls from the repository server when SSO runs through the
 * authentication proxy. It carries the server's encrypted user token and resolves it to a local
 * account. GetAccount decrypts the token with the configured key, finds the account by email, and
 * returns it only if that account has a session that is valid for the current time.
 */
using Decisions.DesignerRepository.Client.Service;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Session;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A user context class used when the repository server is connecting to the ClientSSO Service used for SSO when the repository server is in a separate DMZ
    /// </summary>
    [Serializable]
    [DataContract]
    [Design.ConfigurationStorage.Attributes.Writable]
    public class RepositoryClientSSOUserContext : AbstractUserContext
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public RepositoryClientSSOUserContext()
        { }

        /// <summary>
        /// overloaded constructor
        /// </summary>
        /// <param name="authenticationData"></param>
        public RepositoryClientSSOUserContext(string authenticationData)
        {
            // The value is stored as given. It is expected to be the Base64 token built by
            // RepositoryServerSSOUserContext.
            this.AuthenticationData = authenticationData;
        }


        /// <summary>
        /// Encrypted username+clientBaseURL
        /// This will be decrypted with the auth key on the client.
        /// </summary>
        [DataMember]
        public string AuthenticationData { get; set; }

        /// <summary>
        /// The account associated with this user context
        /// </summary>
        public Account Account { get; set; }

        /// <summary>
        /// Get the account associated with this user context
        /// </summary>
        /// <returns></returns>
        public override Account GetAccount()
        {
            // Settings are read on every call, and the result is not cached between calls.
            var curSettings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
            // When the proxy is off, or no token is present, the method returns null instead of
            // throwing.
            if (curSettings.UseSSOAuthenticationProxy)
            {
                if (AuthenticationData != null)
                {
                    EncryptionHelper encryptionHelper = new EncryptionHelper(EncryptionScheme.Probabilistic);
                    encryptionHelper.Encoding = Encoding.UTF8;

                    // The key is the ASCII bytes of the configured AuthenticationKey, which must
                    // match the key the server used to encrypt the token.
                    byte[] key = Encoding.ASCII.GetBytes(curSettings.AuthenticationKey);
                    byte[] data = Convert.FromBase64String(AuthenticationData);

                    // The token is Base64-decoded and then DES-decrypted. A malformed token or a
                    // wrong key causes an exception here.
                    var decryptedAuthData = encryptionHelper.DecryptString(key, data, SymetricalCryptographyTypes.DES);

                    // The plaintext has the form user||host. For example, user||host splits into
                    // user and host. Empty parts are removed, so a plaintext with fewer than two
                    // parts throws on the indexing.
                    var userName = decryptedAuthData.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    // The second part is read but not used anywhere in this method.
                    var userClient = decryptedAuthData.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[1];

                    // The first part is looked up as an email address, and an unknown email is an
                    // error rather than a null result.
                    var theAccount = AccountService.GetByEmail(userName);

                    if (theAccount == null)
                    {
                        throw new Exception($"Account not found for email '{userName}'");
                    }

                    // The account is accepted only if at least one of its sessions is valid for
                    // the current time.
                    var sessions = SessionDataStorage.GetSessionsForAccount(theAccount.AccountID, null);

                    // On success, the account is also stored in the Account property.
                    if (sessions.FirstOrDefault(a => a.IsValidForTime()) != null)
                        return this.Account = theAccount;
                    else throw new Exception($"{userName} does not have valid active session on client.");
                }
            }
            // This is reached when the proxy is off or AuthenticationData is null.
            return null;
        }
    }
}
