/*
 * Adds to a Relation the key of the account it belongs to, stored in the account_relation table.
 * RelationService reads these rows by account_id for one account and by relation_info_id across
 * all accounts.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// A relation that starts at an account.
    /// </summary>
    [DataContract]
    [ORMEntity("account_relation")]
    [Writable]
    [Exportable]
    public class AccountRelation : Relation
    {
        /// <summary>
        /// Indexed, since GetRelationsForAccount filters on this column for every lookup.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [ORMFieldIndex("account_relation_account_id_INDEX", false)]
        [WritableValue]
        private string accountId;

        [DataMember]
        [PropertyHidden]
        public string AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }
    }
}
