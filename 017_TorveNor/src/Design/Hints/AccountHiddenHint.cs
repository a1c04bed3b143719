using System;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.Design.Hints
{
    [ORMEntity]
    public sealed class AccountHiddenHint : BaseORMEntity
    {
        /// <summary>
        /// Each record gets a fresh GUID key, so repeated stores of the same account and hint would
        /// create separate rows; HideHint checks first for that reason.
        /// </summary>
        public AccountHiddenHint()
        {
            HiddenHintId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The id of this entity
        /// </summary>
        [ORMPrimaryKeyField]
        public string HiddenHintId { get; set; }

        /// <summary>
        /// The GUID of the account
        /// </summary>
        [ORMField]
        public string AccountId { get; set; }

        /// <summary>
        /// The ID of the hint
        /// </summary>
        [ORMField]
        public string HintId { get; set; }
    }
}
