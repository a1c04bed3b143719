using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes
{
    /// <summary>
    /// Encapsulates the Serializable results of querying AD for a User
    /// </summary>
    [DataContract]
    public class ADUserSearchResult
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ADUserSearchResult()
        {
            // Users starts as an empty list, so an empty result serializes as [] rather than null.
            Users = new List<ActiveDirectoryMember>();
            HasMore = false;
        }

        /// <summary>
        /// List of users returned from query
        /// </summary>
        [DataMember]
        public List<ActiveDirectoryMember> Users { get; set; }
        /// <summary>
        /// Index of this resultset in the entire results returned
        /// </summary>
        /// <example>
        /// Full resultset from server: 1000 users returned. 
        /// FetchLimit: 100
        /// Client may display ten pages with FetchLimit Item counts each.
        /// The Index property may be set to 0 for the first page of results,
        /// 100 for the second page of results, and so one, until 
        /// "HasMore" is false and no additional data is fetched.
        /// </example>
        [DataMember]
        public int Index { get; set; }
        /// <summary>
        /// Flag the client can used to indicate if more groups are available
        /// </summary>
        /// <example>
        /// When querying AD, you use the "FetchLimit" to set a limit on the number
        /// of groups returned per-query. Set the fetch limit to 100 and this
        /// HasMore property is set for client to check to see if more data is available
        /// </example>
        [DataMember]
        public bool HasMore { get; set; }
    }
}
