/*
 * Holds a password and recovery question in a flow-storable form and turns them into the SDK
 * LoginCredentials model.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Decisions.Okta
{
    [Writable]
    public class OktaLoginCredentials
    {
        /// <summary>
        /// Provider name and type come from stored fields that default to "OKTA" and have no
        /// setter, so the SDK provider receives those stored values.
        /// </summary>
        public string ProviderName => providerName;
        [WritableValue]
        private string providerName = "OKTA";
        public string ProviderType => providerType;
        [WritableValue]
        private string providerType = "OKTA";

        [WritableValue]
        public string Password { get; set; }

        [WritableValue]
        public string RecoveryQuestion { get; set; }

        [WritableValue]
        public string RecoveryAnswer { get; set; }

        public OktaLoginCredentials()
        {
        }

        //This method is only used for internal type conversion. It is not exposed to the flow.
        internal global::Okta.Core.Models.LoginCredentials ConvertToSdkType()
        {
            // Every nested object is built each time, so a blank Password or recovery answer still
            // yields non-null Password and RecoveryQuestion objects whose values are null.
            return new global::Okta.Core.Models.LoginCredentials()
            {
                Password = new global::Okta.Core.Models.Password()
                {
                    Value = Password
                },
                Provider = new global::Okta.Core.Models.Provider()
                {
                    Name = ProviderName,
                    Type = ProviderType
                },
                RecoveryQuestion = new global::Okta.Core.Models.RecoveryQuestion()
                {
                    Answer = RecoveryAnswer,
                    Question = RecoveryQuestion
                }
            };
        }
    }
}
