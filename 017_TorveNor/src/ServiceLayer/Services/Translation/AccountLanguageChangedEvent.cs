using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// Identifies the account whose language settings have been updated.
    /// </summary>
    [DataContract]
    public sealed class AccountLanguageChangedEvent : IPlatformEvent, IMergeableEvent
    {
        /// <summary>
        /// Creates a new message that notifies all clients that the currently logged-in account's associated language/tranlation options have been updated.
        /// </summary>
        /// <param name="accountName">The name of the account whose value has been changed.</param>
        /// <param name="language">The culture code of the account's updated language.</param>
        public AccountLanguageChangedEvent(string accountName, string language)
        {
            AccountName = accountName;
            Language = language;
        }

        /// <summary>
        /// The name of the account whose value has been changed.
        /// </summary>
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// The culture code of the account's updated language.
        /// </summary>
        [DataMember]
        public string Language { get; set; }

        #region IMergeableEvent Members

        /// <summary>
        /// Returns true if both the account's names match.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            // Events merge only when both account names are equal, using case-sensitive ordinal
            // comparison. Two null names also count as equal.
            AccountLanguageChangedEvent alce = ev as AccountLanguageChangedEvent;
            return alce != null && alce.AccountName == this.AccountName;
        }

        /// <summary>
        /// Merges the specified message into the existing event.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            AccountLanguageChangedEvent alce = ev as AccountLanguageChangedEvent;
            // Repeats the CanMergeInto check, so merging an event that could not merge throws
            // instead of changing data.
            if (alce == null || alce.AccountName != this.AccountName)
            {
                throw new InvalidOperationException("Invalid message type.");
            }
            // The target keeps its own identity but takes this event's language, so the later
            // change wins.
            alce.Language = this.Language;
        }

        #endregion
    }
}
