/*
 * Holds a serializable summary of a folder entity: its type names, data pair, assignee, color,
 * actions and short creator initials.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FolderEntitySummaryData
    {
        [DataMember]
        public string EntityFullTypeName { get; set; }

        [DataMember]
        public string EntityShortTypeName { get; set; }

        [DataMember]
        public DataPair EntityData { get; set; }

        [DataMember]
        public string AssignedTo { get; set; }

        [DataMember]
        public DesignerColor Color { get; set; }

        [DataMember]
        public string AccountInitials { get; set; }

        [DataMember]
        public ActionHeader[] Actions { get; set; }

        /// <summary>
        /// Looks up the account by the creator's email in the current user context, and falls back
        /// to the raw email when no account or no initials are found.
        /// </summary>
        internal void SetInitials(string createdBy)
        {
            Account u = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), createdBy);
            var initials = string.IsNullOrWhiteSpace(u?.Initials) ? createdBy : u.Initials;
            // Keeps at most three characters, uppercased: "jd" gives "JD", and "alice@host"
            // without account initials gives "ALI".
            this.AccountInitials = initials.Substring(0, initials.Length > 3? 3: initials.Length).ToUpper();
        }
    }
}
