/*
 * Stores a repository checkout record, adding the checked-out revision id and an error message to
 * the inherited activity fields for ORM storage and serialization.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository
{
    [DataContract]
    public class RepositoryCheckoutHistory : AbstractRepositoryActivity
    {
        [ORMField]
        [DataMember]
        public string CheckoutRevisionId { get; set; }

        [ORMField]
        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
