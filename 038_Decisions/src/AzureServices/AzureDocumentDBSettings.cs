/*
 * Holds the connection and paging settings shared by the Document DB steps, serialized as a data
 * contract.
 */
using TorveNor.Design.Properties.Attributes;
using Microsoft.Azure.Documents.Client;
using System.Runtime.Serialization;

namespace Decisions.AzureServices
{
    [DataContract()]
    public class AzureDocumentDBSettings
    {
        [DataMember()]
        public string Endpoint { get; set; }

        [DataMember()]
        [PasswordText()]
        public string AuthKey { get; set; }

        [DataMember()]
        public string Database { get; set; }

        [DataMember()]
        public string Collection { get; set; }

        /// <summary>
        /// Caps the total number of documents a step returns; when unset, GetQueryLimit uses 10.
        /// </summary>
        [DataMember()]
        public int? TotalQueryLimit { get; set; }

        /// <summary>
        /// Sets the page size for each round trip; when unset, GetMaxItemsPerFetch uses 10.
        /// </summary>
        [DataMember()]
        public int? MaxItemsPerFetch { get; set; }

        internal DocumentClient GetClient()
        {
            // Creates a new client on each call; a null or malformed Endpoint throws from the Uri
            // constructor.
            return new DocumentClient(new System.Uri(Endpoint), AuthKey);
        }

        internal int GetMaxItemsPerFetch()
        {
            if (MaxItemsPerFetch.HasValue)
            {
                return MaxItemsPerFetch.Value;
            } else
            {
                return 10;
            }
            
        }

        internal int GetQueryLimit()
        {
            if (TotalQueryLimit.HasValue)
            {
                return TotalQueryLimit.Value;
            } else
            {
                return 10;
            }
        }
    }
}
