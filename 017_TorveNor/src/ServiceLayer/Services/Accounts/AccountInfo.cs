/*
 * Turns the first table of a DataSet into AccountInfo objects holding name, id and email address,
 * for data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [DataContract]
    public class AccountInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string EmailAddress { get; set; }

        public static AccountInfo[] ParseDataSet(DataSet dataSet)
        {
            // A null DataSet is rejected outright, while a DataSet with no tables yields an empty
            // array rather than null.
            if (dataSet == null)
                throw new ArgumentNullException("dataSet");

            List<AccountInfo> output = new List<AccountInfo>();
            // Only Tables[0] is read; any further tables are ignored.
            if (dataSet.Tables != null && dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // Parse user row
                    string name = (row.IsNull("entity_name") ? null : (string)row["entity_name"]);
                    // Database nulls become null strings, but a non-null value of another type
                    // makes the string cast throw InvalidCastException.
                    string accountId = (row.IsNull("account_id") ? null : (string)row["account_id"]);
                    string emailAddress = (row.IsNull("email_address") ? null : (string)row["email_address"]);

                    // One output item per row, in row order, so three rows give an array of length
                    // three even if every column is null.
                    output.Add(new AccountInfo() { Id = accountId, Name = name, EmailAddress = emailAddress });
                }
            }

            return output.ToArray();
        }
    }
}
