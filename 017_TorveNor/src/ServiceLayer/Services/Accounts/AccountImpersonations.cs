/*
 * Data-contract wrapper that carries an account's allowed impersonations as one serializable
 * array, shown under the Impersonation Information property group.
 */
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [System.Runtime.Serialization.DataContract]
    public class AccountImpersonations
    {
        [PropertyClassification(0, "Allowed Impersonations", new string[] { "Impersonation Information" })]
        [System.Runtime.Serialization.DataMember]
        public AllowedAccountImpersonations[] AllowedImpersonations
        {
            get;
            set;
        }
    }
}
