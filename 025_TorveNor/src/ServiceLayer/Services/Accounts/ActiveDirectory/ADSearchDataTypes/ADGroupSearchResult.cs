using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes
{
    /// <summary>
    /// Encapsulates the Serializable results of querying AD for a Group
    /// </summary>
    [DataContract]
    public class ADGroupSearchResult
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ADGroupSearchResult()
        {
            // Groups is never null on a new instance, so callers can add to it without checking.
            Groups = new List<ActiveDirectoryMember>();
        }

        /// <summary>
        /// List of groups returned from query
        /// </summary>
        [DataMember]
        public List<ActiveDirectoryMember> Groups { get; set; }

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

        /// <summary>
        /// Index of this resultset in the entire results returned
        /// </summary>
        /// <example>
        /// Full resultset from server: 1000 Groups returned. 
        /// FetchLimit: 100
        /// Client may display ten pages with FetchLimit Item counts each.
        /// The Index property may be set to 0 for the first page of results,
        /// 100 for the second page of results, and so one, until 
        /// "HasMore" is false and no additional data is fetched.
        /// </example>
        [DataMember]
        public int Index { get; set; }
    }
}
