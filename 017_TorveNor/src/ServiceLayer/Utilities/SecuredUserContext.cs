/*
 * Carries an encrypted, base64 key in place of an account and turns it into an Account on demand,
 * caching the result on the instance. GenerateSecuredUserContextKey builds the key from an account
 * id, optionally with an instance id and a timestamp. FetchAccount reverses that and rejects keys
 * bound to another instance. Only the key is persisted; the cached account is left out of
 * serialization and is fetched again after deserialization.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using System;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [Writable]
    public class SecuredUserContext : AbstractUserContext
    {
        // don't change this
        private const string DES_KEY = "<DES-KEY-PLACEHOLDER>";
        private static Log Log = new Log("Security");
        [WritableValue]
        private string securedKey;
        [NonSerialized]
        private Account fetchedAccount;

        public SecuredUserContext()
        {
        }

        public SecuredUserContext(string trustedKey)
        {
            this.SecuredKey = trustedKey;
        }

        [System.Runtime.Serialization.DataMember]
        public string SecuredKey
        {
            get { return securedKey; }
            // Setting a different key drops the cached account, so the next GetAccount decrypts
            // the new key; assigning the same key keeps the cache.
            set
            {
                if (value != this.securedKey)
                {
                    this.fetchedAccount = null;
                }
                this.securedKey = value;
            }
        }

        public override Account GetAccount()
        {
            // Only a non-null result is ever cached, since FetchAccount throws rather than
            // returning null, so a failed lookup is retried on the next call.
            if (fetchedAccount != null)
            {
                return fetchedAccount;
            }

            fetchedAccount = FetchAccount();

            return fetchedAccount;
        }

        private Account FetchAccount()
        {
            try
            {
                var helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
                var key = helper.Encoding.GetBytes(DES_KEY);
                var userKey = System.Convert.FromBase64String(SecuredKey);

                string decrypted = helper.DecryptString(key, userKey, SymetricalCryptographyTypes.DES);
                if (decrypted == null)
                    throw new LoggedException("The trusted key is not valid to be decrypted");

                // Plaintext fields are tab separated: the account id, then an optional instance id
                // and a timestamp that is not checked here. A key made from an account id alone
                // has one field and passes on any instance.
                var temp = decrypted.Split('\t');
                string account = temp[0];
                var orm = new ORM<Account>();
                Account acct = orm.Fetch(account);
                if (acct == null)
                    throw new AccountNotFoundException(string.Format("account with id '{0}' was not found", account));

                if (temp.Length > 1 && !string.Equals(temp[1], Settings.InstanceSettings.InstanceId))
                    throw new LoggedException(string.Format("The secured user context can not be authorized in current instance"));

                return acct;
            }
            catch (Exception ex)
            {
                // Every failure, including AccountNotFoundException and the instance mismatch,
                // reaches the caller wrapped in a LoggedException.
                throw new LoggedException("Error getting account", ex);
            }
        }

        internal static string GenerateSecuredUserContextKey(string accountId, string instanceId = null)
        {
            try
            {
                var helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
                string toEncrypt;
                if (string.IsNullOrEmpty(instanceId))
                {
                    // this overload is just for backward compatibility
                    toEncrypt = accountId;
                }
                else
                {
                    // For account 'a1' and instance 'i1' the plaintext is 'a1', a tab, 'i1', a
                    // tab, then the current time from DateUtilities.Now. Two keys made for the
                    // same pair therefore differ.
                    toEncrypt = accountId + '\t' + instanceId + '\t' + DateUtilities.Now();
                }                
                var key = helper.Encoding.GetBytes(DES_KEY);

                byte[] encrypted = helper.EncryptString(key, toEncrypt, SymetricalCryptographyTypes.DES);

                return System.Convert.ToBase64String(encrypted);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error generating secured user context", ex);
            }
        }

        public override string ToString()
        {
            return $"Secured User Context: {SecuredKey ?? "<null>"}";
        }
    }
}
